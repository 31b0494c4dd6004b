/*
 * Gives a caller one method that plays the animation numbered animIndex on the assigned
 * PackedSprite.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(Animation))]
public class AnimationTrigerComponent : MonoBehaviour {
	
	//
    // Variables
    //
	public int animIndex;
    public PackedSprite sprite;
    
    public virtual void PlaySprite() {
        this.sprite.PlayAnim(animIndex);
    }

}
