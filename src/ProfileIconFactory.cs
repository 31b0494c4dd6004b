/*
 * Builds a profile icon by cloning the backSprite template at the origin and parenting the preset
 * sprite Images/Status/<index> onto it at z -1, scaled down; the URL overload does nothing.
 */
using System;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class ProfileIconFactory : MonoBehaviour
{
	public PackedSprite backSprite;
	private float ICON_SCALE = 0.78125f;
	
	public virtual PackedSprite CreateIcon(int index) 
	{
		PackedSprite profile = Instantiate( backSprite, Vector3.zero, Quaternion.identity) as PackedSprite;
		
		var image = GameObjectUtil.InstantiateSpriteFromPath(
			"Images/Status/" + index,
			new Vector3(0, 0, -1), profile.transform, "GUI"
		);
		image.name = "icon" + index;
		image.transform.localScale *= ICON_SCALE;
		
		return profile;
	}
	
	public virtual void CreateIcon(string url, ICallable callback)
	{
	
	}
	
}
