// Stand-in for EZ GUI's UIButton, UIBtnChangePanel and UIListItem, written for this project.
using System;
using UnityEngine;

public class UIButton : AutoSpriteControlBase
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public float delay;

	// A tap calls methodToInvoke by name (Invoke, after delay), then the value-changed delegate.
	protected override void OnTap()
	{
		InvokeScript(scriptWithMethodToInvoke, methodToInvoke, delay);
		base.OnTap();
	}
}

public class UIBtnChangePanel : UIButton
{
}

public class UIListItem : UIButton, IUIListObject
{
	[NonSerialized] internal UIScrollList list;

	public int Index { get { return list != null ? list.IndexOf(this) : -1; } }

	// A tapped list item becomes its list's selection before the button's own behaviour runs.
	protected override void OnTap()
	{
		if (list != null) list.DidSelect(this);
		base.OnTap();
	}
}
