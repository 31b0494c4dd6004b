// Stand-in for EZ GUI's UIPanelManager, written for this project: brings its child panels in and out by name and tracks the current one.
using System;
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	// EZ GUI has Forwards, Backwards and Auto; the game also names Left, Right and LEFT, which act as Backwards.
	public enum MENU_DIRECTION { Forwards, Backwards, Auto, Left, Right, LEFT }

	public UIPanelBase initialPanel;

	[NonSerialized] UIPanelBase curPanel;
	[NonSerialized] bool used;

	// Host-facing: the current panel's name, or null.
	public string CurrentPanelName { get { return curPanel != null ? curPanel.name : null; } }

	void Start()
	{
		if (!used && initialPanel != null)
		{
			curPanel = initialPanel;
			initialPanel.BringIn();
		}
	}

	public void BringIn(string panelName) { BringIn(panelName, MENU_DIRECTION.Auto); }

	public void BringIn(string panelName, MENU_DIRECTION dir)
	{
		UIPanelBase panel = FindPanel(transform, panelName);
		if (panel == null)
		{
			Debug.LogWarning("EZGUI: " + name + " has no panel \"" + panelName + "\"");
			return;
		}
		used = true;
		if (curPanel != null && curPanel != panel) curPanel.Dismiss();
		curPanel = panel;
		panel.BringIn();
	}

	public void Dismiss() { Dismiss(MENU_DIRECTION.Auto); }

	public void Dismiss(MENU_DIRECTION dir)
	{
		used = true;
		if (curPanel != null) curPanel.Dismiss();
		curPanel = null;
	}

	// Depth first below root, not entering another panel manager.
	static UIPanelBase FindPanel(Transform root, string panelName)
	{
		foreach (Transform c in root)
		{
			UIPanelBase p = c.GetComponent<UIPanelBase>();
			if (p != null && string.Equals(c.name, panelName, StringComparison.OrdinalIgnoreCase)) return p;
		}
		foreach (Transform c in root)
		{
			if (c.GetComponent<UIPanelManager>() != null) continue;
			UIPanelBase p = FindPanel(c, panelName);
			if (p != null) return p;
		}
		return null;
	}
}
