// Stand-in for EZ GUI's UIManager, written for this project: the scene's singleton, with a counted input lock.
using System;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	static UIManager s_instance;

	public Camera[] uiCameras = new Camera[1];
	[NonSerialized] int lockCount;

	// The scene's UIManager: the one that woke first, else an object named UIManager, else a new one.
	public static UIManager instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = GameObject.Find("UIManager");
				UIManager m = go != null ? go.GetComponent<UIManager>() : null;
				s_instance = m != null ? m : new GameObject("UIManager").AddComponent<UIManager>();
			}
			return s_instance;
		}
	}

	// Host-facing: true while LockInput calls outnumber UnlockInput calls.
	public bool InputLocked { get { return lockCount > 0; } }

	internal static bool IsLocked { get { return s_instance != null && s_instance.lockCount > 0; } }

	void Awake()
	{
		if (s_instance == null) s_instance = this;
	}

	public void LockInput() { lockCount++; }

	public void UnlockInput() { if (lockCount > 0) lockCount--; }

	public void ReplaceCamera(int index, Camera cam)
	{
		if (index < 0) return;
		if (uiCameras == null || index >= uiCameras.Length) Array.Resize(ref uiCameras, index + 1);
		uiCameras[index] = cam;
	}
}
