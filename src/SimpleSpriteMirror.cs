/*
 * Keeps a copy of a SimpleSprite's pixel rectangle so DidChange can tell whether it moved or was
 * resized since Mirror. Either change also marks the sprite's UVs as uninitialized.
 */
using UnityEngine;

public class SimpleSpriteMirror : SpriteRootMirror
{
	public Vector2 lowerLeftPixel;
	public Vector2 pixelDimensions; ///< The width and height of the sprite in pixels.
	
	public override void Mirror(SpriteRoot s)
	{
		base.Mirror(s);
		
		// The cast throws if s is not a SimpleSprite.
		this.lowerLeftPixel = ((SimpleSprite)s).lowerLeftPixel;
		this.pixelDimensions = ((SimpleSprite)s).pixelDimensions;
	}
	
	public override bool DidChange(SpriteRoot s)
	{
		if (base.DidChange(s))
			return true;
		
		if (((SimpleSprite)s).lowerLeftPixel != this.lowerLeftPixel)
		{
			s.uvsInitialized = false;
			return true;
		}

		if (((SimpleSprite)s).pixelDimensions != this.pixelDimensions)
		{
			s.uvsInitialized = false;
			return true;
		}

		return false;
	}
}
