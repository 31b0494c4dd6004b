// Stand-in for EZ GUI's ControlBase and UIListItemContainer, written for this project.
using System;
using UnityEngine;

public abstract class ControlBase : MonoBehaviour, IUIObject
{
	[NonSerialized] object data;

	public object Data { get { return data; } set { data = value; } }
}

public class UIListItemContainer : ControlBase, IUIListObject
{
	[NonSerialized] internal UIScrollList list;

	public int Index { get { return list != null ? list.IndexOf(this) : -1; } }
}
