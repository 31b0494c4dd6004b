// Stand-in for EZ GUI's UIStateToggleBtn, written for this project: named states, the last one being the disabled state.
using System;
using UnityEngine;

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public string[] states = { "Off", "On", "Disabled" };
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public float delay;
	[NonSerialized] int curState;

	// Host-facing: the current state's index.
	public int StateIndex { get { return curState; } }

	public string StateName { get { return states != null && curState >= 0 && curState < states.Length ? states[curState] : null; } }

	public override int GetStateIndex(string stateName)
	{
		if (states == null) return -1;
		for (int i = 0; i < states.Length; i++)
			if (string.Equals(states[i], stateName, StringComparison.OrdinalIgnoreCase)) return i;
		return -1;
	}

	public void SetToggleState(int s)
	{
		if (states == null || s < 0 || s >= states.Length)
		{
			Debug.LogWarning("EZGUI: " + name + " has no toggle state " + s);
			return;
		}
		curState = s;
	}

	public void SetToggleState(string stateName)
	{
		int i = GetStateIndex(stateName);
		if (i < 0) Debug.LogWarning("EZGUI: " + name + " has no toggle state \"" + stateName + "\"");
		else curState = i;
	}

	// A tap advances the state (skipping the disabled state) before methodToInvoke runs.
	protected override void OnTap()
	{
		int n = states == null ? 0 : states.Length - 1;
		curState = n > 0 ? (curState + 1) % n : 0;
		InvokeScript(scriptWithMethodToInvoke, methodToInvoke, delay);
		base.OnTap();
	}
}
