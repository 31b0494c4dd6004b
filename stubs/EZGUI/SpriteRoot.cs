// Stand-in for SpriteManager 2 / EZ GUI sprite bases (SpriteRoot, SpriteBase, SimpleSprite, UVAnimation), written for this project.
using System;
using UnityEngine;

public abstract class SpriteRoot : MonoBehaviour
{
	public float width;
	public float height;
	public Vector3 offset;
	public Color color = new Color(1f, 1f, 1f, 1f);
	public bool uvsInitialized;

	public Color Color { get { return color; } set { SetColor(value); } }

	/// <summary>
	/// Only stores the color here; SpriteManager 2 also recolors the sprite mesh.
	/// </summary>
	public virtual void SetColor(Color c) { color = c; }

	public void SetOffset(Vector3 o) { offset = o; }
}

public abstract class SpriteBase : SpriteRoot
{
}

public class SimpleSprite : SpriteRoot
{
	public Vector2 lowerLeftPixel;
	public Vector2 pixelDimensions;
}

[Serializable]
public class UVAnimation
{
	public string name;

	public UVAnimation() { }
	public UVAnimation(string name) { this.name = name; }
}
