/*
 * Panel for a decoration that is being placed or edited. SetMode shows the decide button for NEW
 * and the delete button for any other mode. The three click handlers forward to the single
 * delegate set by AddDelegate and pass this panel along.
 */
using System;
using UnityEngine;

public class DecoNewPanel : MonoBehaviour
{
	[Serializable]
	public enum PanelType
	{
		NEW,
		EDIT
	}
	
	public UIButton stashButton;
	public UIButton decideButton;
	public UIButton deleteButton;
	
	private IDecoNewPanelDelegate @delegate;
	
	public virtual void SetMode(PanelType type)
	{
		if (type == PanelType.NEW) {
			decideButton.gameObject.active = true;
			deleteButton.gameObject.active = false;
		} else {
			decideButton.gameObject.active = false;
			deleteButton.gameObject.active = true;
		}
	}
	
	public virtual void OnDestroy()
	{
		stashButton = null;
		decideButton = null;
		deleteButton = null;
		@delegate = null;
	}

	public virtual void ShowDicideButton(bool b)
	{
		decideButton.gameObject.active = b;
	}
		
	/// <summary>
	/// Replaces any earlier delegate. It must be set before any click handler runs, because the
	/// handlers call it without a null check.
	/// </summary>
	public virtual void AddDelegate(IDecoNewPanelDelegate mono)
	{
		@delegate = mono;
	}
	//--ボタンのハンドラー-
	public virtual void OnClickedStash()
	{
		@delegate.OnClickedDecoNewPanelStash(this);
	}
		
	public virtual void OnClickedDecide()
	{
		@delegate.OnClickedDecoNewPanelDeside(this);
	}
	public virtual void OnClickedDelete()
	{
		@delegate.OnClickedDecoNewPanelDelete(this);
	}
}
