/*
 * Tweens objects between named states defined in the inspector. SetState looks up every
 * StateTweenerState with the given name and starts iTween move and rotate tweens toward its
 * toParam values.
 */
using System;
using UnityEngine;

[Serializable]
public class StateTweenerState
{
	public string stateName;
	public GameObject target;
	
	public StateTweenerParameter fromParam;
	public StateTweenerParameter toParam;
	public float delay = 0f;
	public float time = 1.0f;
	
	public string easetype = "easeInOutQuad";
}

[Serializable]
public class StateTweenerParameter
{
	public Vector3 position;
	public Vector3 rotation;
	public Vector3 size;
}

[Serializable]
public class StateTweener : MonoBehaviour
{
	public StateTweenerState[] states;
	
	public virtual void SetState(string stateName)
	{
		foreach(var s in states)
		{
			// Names are not unique; each matching entry starts its own tweens.
			if (stateName == s.stateName)
				doTween(s);
		}
	}
	
	private void doTween(StateTweenerState state)
	{
		if (state.fromParam != null && state.toParam != null)
		{
			// A missing target defaults to this GameObject and is written back into the state, so
			// later calls reuse it.
			if (! state.target)
				state.target = gameObject;

			iTween.MoveTo(state.target, iTween.Hash("position", state.toParam.position, "delay", state.delay, "time", state.time, "easetype", state.easetype, "islocal", true));
			iTween.RotateTo(state.target, iTween.Hash("rotation", state.toParam.rotation, "delay", state.delay, "time", state.time, "easetype", state.easetype, "islocal", true));
		}
	}
	
	public virtual void Main()
	{	
	}		
}
