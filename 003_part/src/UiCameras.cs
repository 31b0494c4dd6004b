using System;

using UnityEngine;

/// <summary>
/// Serializable so a camera and its index can be set in the Unity inspector.
/// </summary>
[Serializable]
public class UiCameras {
    public int index;
    public Camera camera;
}
