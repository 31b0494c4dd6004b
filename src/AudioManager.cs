using UnityEngine;

/// <summary>
/// Sound output. There is no audio device: a sound effect is a short-lived object at the emitter,
/// and the music only keeps the current clip and volume.
/// </summary>
public static class AudioManager
{
	public static AudioClip currentBGM;
	public static float bgmVolume;

	/// <summary>The object goes at the end of the frame, having nothing to play.</summary>
	public static void Play(AudioClip clip, Transform emitter, float volume)
	{
		GameObject go = new GameObject("One shot audio");
		if (emitter != null) go.transform.position = emitter.position;
		Object.Destroy(go);
	}

	/// <summary>Starts the music, replacing any playing.</summary>
	public static void PlayBGM(AudioClip clip, float volume)
	{
		currentBGM = clip;
		bgmVolume = volume;
	}

	public static void StopBGM()
	{
		currentBGM = null;
	}
}
