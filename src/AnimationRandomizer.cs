/*
 * Starts a named clip on the required Animation component at a chosen point in the clip and a
 * chosen speed, then optionally removes this component.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Beltelio/Components/Animation Randomizer")]
[RequireComponent(typeof(Animation))]
public class AnimationRandomizer : MonoBehaviour {
	
	public float delayRate;
	public float speedRate;
	public string animeName;
	public bool doSuicide;
	
	public AnimationRandomizer()
	{
		this.speedRate = 1f;
	}
	
	// Use this for initialization
	public virtual void Start () 
	{
		AnimationState anim = string.IsNullOrEmpty( this.animeName ) ? null : animation[ this.animeName ];
		if( anim != null )
		{
			// delayRate is a fraction of the clip length: 0.5 on a 2-second clip starts playback
			// at 1 second.
			anim.time = anim.length * this.delayRate;
			anim.speed = this.speedRate;
		}

		if( !string.IsNullOrEmpty( this.animeName ) )
			animation.Play( animeName );
		else
			Debug.LogError( "animeName is null" );
		
		if( this.doSuicide )
			Destroy( this );
	}
}
