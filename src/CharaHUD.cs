/*
 * Debug overlay that draws one button per animation of the chara sprite, stacked in 50-pixel rows
 * (index 2 sits at y 110), and plays the animation whose button is tapped.
 */
using UnityEngine;

public class CharaHUD : MonoBehaviour {
	public PackedSprite chara;
	private float guiHeight;
	
	// Use this for initialization
	public CharaHUD () {
		guiHeight = 50;
	}
	
	public virtual void OnGUI () {
		var length = chara.animations.Length;
		
		for (int i = 0; i < length; i++) {
			var aName = chara.animations[i].name;
			
			if (GUI.Button(new Rect(10, 10+guiHeight*i, 150, guiHeight), aName)) {
				chara.PlayAnim(aName);
			}
		}
	}
}
