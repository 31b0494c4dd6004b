// Stand-in for EZ GUI's UITextField, written for this project: Text holds the input; Tap() focuses, Commit() ends the keyboard entry.
using System;
using UnityEngine;

public class UITextField : AutoSpriteControlBase, IKeyFocusable
{
	public delegate void FocusDelegate(UITextField field);

	[NonSerialized] FocusDelegate focusDelegate;
	[NonSerialized] EZKeyboardCommitDelegate commitDelegate;

	public void AddFocusDelegate(FocusDelegate del) { focusDelegate += del; }
	public void RemoveFocusDelegate(FocusDelegate del) { focusDelegate -= del; }
	public void AddCommitDelegate(EZKeyboardCommitDelegate del) { commitDelegate += del; }
	public void RemoveCommitDelegate(EZKeyboardCommitDelegate del) { commitDelegate -= del; }

	protected override void OnTap()
	{
		if (focusDelegate != null) focusDelegate(this);
		base.OnTap();
	}

	// Host-facing: the keyboard's commit (return key) on this field.
	public void Commit()
	{
		if (commitDelegate != null) commitDelegate(this);
	}
}
