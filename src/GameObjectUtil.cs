using UnityEngine;

/// <summary>
/// Puts an image object under a parent at a local position. There is no renderer, so the object
/// only has its place and name; the layer name has nothing to set and is ignored.
/// </summary>
public static class GameObjectUtil
{
	/// <summary>A prefab found at the Resources path is cloned; anything else becomes an empty object named after the path's last part.</summary>
	public static GameObject InstantiateSpriteFromPath(string resourcePath, Vector3 localPosition, Transform parent, string layerName = "Default")
	{
		Object res = Resources.Load(resourcePath);
		GameObject go = res is GameObject ? (GameObject)Object.Instantiate(res) : new GameObject(resourcePath.Substring(resourcePath.LastIndexOf('/') + 1));
		return Place(go, localPosition, parent);
	}

	public static GameObject InstantiateSpriteFromTexture(Texture2D tex, Vector3 localPosition, Transform parent, string layerName)
	{
		return Place(new GameObject(tex != null ? tex.name : "Sprite"), localPosition, parent);
	}

	/// <summary>The size would size the sprite, which is not drawn.</summary>
	public static GameObject InstantiateSpriteFromTexture(Texture2D tex, float width, float height, Vector3 localPosition, Transform parent, string layerName)
	{
		return InstantiateSpriteFromTexture(tex, localPosition, parent, layerName);
	}

	/// <summary>Parenting keeps the world pose, so the object's own local scale is put back.</summary>
	private static GameObject Place(GameObject go, Vector3 localPosition, Transform parent)
	{
		Vector3 scale = go.transform.localScale;
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		go.transform.localScale = scale;
		return go;
	}
}
