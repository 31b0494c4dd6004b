using UnityEngine;

/// <summary>
/// The pointer position for the map and cameras. There is no touch screen or mouse: the host sets
/// the screen and world positions.
/// </summary>
public class ToughToMouseConverter : MonoBehaviour
{
	private static ToughToMouseConverter instance;

	public static Vector3 mousePosition;
	public static Vector3 worldMousePosition;

	public static ToughToMouseConverter GetInstance()
	{
		if (instance == null) new GameObject("ToughToMouseConverter").AddComponent<ToughToMouseConverter>();
		return instance;
	}

	public virtual void Awake()
	{
		if (instance == null) instance = this;
	}

	/// <summary>Screen position.</summary>
	public static Vector3 GetMousePosition()
	{
		return mousePosition;
	}

	/// <summary>World position.</summary>
	public static Vector3 GetWorldMousePosition()
	{
		return worldMousePosition;
	}
}
