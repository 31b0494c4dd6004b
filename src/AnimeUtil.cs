using UnityEngine;

/// <summary>Plays a named clip on the target's Animation component.</summary>
public static class AnimeUtil
{
	public static void Play(GameObject target, string animationName)
	{
		Animation anim = GetAnimation(target, animationName);
		if (anim != null) anim.Play(animationName);
	}

	/// <summary>For looping clips (the tutorial arrows); the clip itself loops.</summary>
	public static void PlayLoop(GameObject target, string animationName)
	{
		Animation anim = GetAnimation(target, animationName);
		if (anim != null) anim.Play(animationName);
	}

	private static Animation GetAnimation(GameObject target, string animationName)
	{
		Animation anim = target.animation;
		if (anim == null) Debug.LogWarning("AnimeUtil: " + target.name + " has no Animation for " + animationName);
		return anim;
	}
}
