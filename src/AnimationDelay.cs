/*
 * Waits delayTime seconds after Start, then plays every Animation in the animations array; Invoke
 * finds StartAnim by its name.
 */
using UnityEngine;

[System.Serializable]
public class AnimationDelay : MonoBehaviour {
	
	
	public Animation[] animations;
	public float delayTime;
	public bool doSuicide;
	
	// Use this for initialization
	public virtual void Start () 
	{
		Invoke("StartAnim",this.delayTime);
	}
	public virtual void StartAnim() 
	{
		int i = 0;
		while(i<animations.Length)
		{
			this.animations[i].Play();
			i++;
		}
	}
}
