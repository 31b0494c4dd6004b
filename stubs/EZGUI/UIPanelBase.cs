// Stand-in for EZ GUI's UIPanelBase, UIPanel and UIInteractivePanel, written for this project: no transitions, a panel is shown or dismissed at once.
using System;
using UnityEngine;

public abstract class UIPanelBase : MonoBehaviour, IUIObject
{
	public bool deactivateAllOnDismiss;

	[NonSerialized] object data;
	[NonSerialized] bool showing;

	public object Data { get { return data; } set { data = value; } }

	// Host-facing: true between BringIn and Dismiss.
	public bool IsShowing { get { return showing; } }

	public virtual void BringIn()
	{
		if (deactivateAllOnDismiss) gameObject.SetActiveRecursively(true);
		else if (!gameObject.active) gameObject.active = true;
		showing = true;
	}

	public virtual void Dismiss()
	{
		showing = false;
		if (deactivateAllOnDismiss) gameObject.SetActiveRecursively(false);
	}
}

public class UIPanel : UIPanelBase
{
}

public class UIInteractivePanel : UIPanelBase
{
}
