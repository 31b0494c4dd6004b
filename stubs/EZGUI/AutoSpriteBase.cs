// Stand-in for EZ GUI's AutoSpriteBase and PackedSprite, written for this project: no renderer, an animation played is recorded.
using System;
using UnityEngine;

public abstract class AutoSpriteBase : SpriteBase
{
	public UVAnimation[] animations = new UVAnimation[0];

	[NonSerialized] string curAnim;
	[NonSerialized] int curFrame;
	[NonSerialized] bool playing;

	// Host-facing: the animation last played (its name, or its index when it has none) and the frame it was started on.
	public string CurrentAnim { get { return curAnim; } }
	public int CurrentFrame { get { return curFrame; } }
	public bool IsPlaying { get { return playing; } }

	public void PlayAnim(string name) { PlayAnim(name, 0); }

	public void PlayAnim(string name, int frame)
	{
		curAnim = name;
		curFrame = frame;
		playing = true;
	}

	public void PlayAnim(int index) { PlayAnim(index, 0); }

	public void PlayAnim(int index, int frame)
	{
		string n = animations != null && index >= 0 && index < animations.Length && animations[index] != null ? animations[index].name : null;
		PlayAnim(n ?? index.ToString(System.Globalization.CultureInfo.InvariantCulture), frame);
	}

	public void StopAnim() { playing = false; }

	public virtual int GetStateIndex(string stateName)
	{
		if (animations == null) return -1;
		for (int i = 0; i < animations.Length; i++)
			if (animations[i] != null && string.Equals(animations[i].name, stateName, StringComparison.OrdinalIgnoreCase)) return i;
		return -1;
	}
}

public class PackedSprite : AutoSpriteBase
{
}
