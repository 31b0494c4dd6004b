// Stand-in for SpriteManager 2's editor-side SpriteRootMirror, written for this project: copies and compares the common sprite fields.
using UnityEngine;

public class SpriteRootMirror
{
	public float width;
	public float height;
	public Vector3 offset;
	public Color color;

	public virtual void Mirror(SpriteRoot s)
	{
		width = s.width;
		height = s.height;
		offset = s.offset;
		color = s.color;
	}

	public virtual bool DidChange(SpriteRoot s)
	{
		return s.width != width || s.height != height || s.offset != offset || !s.color.Equals(color);
	}
}
