// Stand-in for EZ GUI's AutoSpriteControlBase, written for this project: the host's Tap() does what a touch on the control does.
using System;
using UnityEngine;

public abstract class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	[NonSerialized] object data;
	[NonSerialized] EZValueChangedDelegate changeDelegate;
	protected bool m_controlIsEnabled = true;
	protected string text = "";

	public object Data { get { return data; } set { data = value; } }

	public virtual bool controlIsEnabled { get { return m_controlIsEnabled; } set { m_controlIsEnabled = value; } }

	public virtual string Text { get { return text; } set { text = value; } }

	public void SetValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate = del; }

	public void RemoveValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate -= del; }

	// Host-facing: a touch on the control. Ignored, as a touch would be, when the control is disabled or
	// inactive or the UIManager's input is locked.
	public void Tap()
	{
		if (this == null) return;
		string why = !gameObject.active ? "inactive" : !controlIsEnabled ? "disabled" : UIManager.IsLocked ? "input locked" : null;
		if (why != null)
		{
			Debug.Log("EZGUI: tap on " + name + " ignored (" + why + ")");
			return;
		}
		OnTap();
	}

	protected virtual void OnTap()
	{
		if (changeDelegate != null) changeDelegate(this);
	}

	protected static void InvokeScript(MonoBehaviour script, string method, float delay)
	{
		if (script != null && !string.IsNullOrEmpty(method)) script.Invoke(method, delay);
	}
}
