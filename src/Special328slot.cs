/*
 * Every interval seconds, restarts each sprite on a random animation index from 0 to 2, seeding
 * Random with the frame count plus the sprite's index.
 */
using UnityEngine;

[System.Serializable]
public	class Special328slot : MonoBehaviour
{
	public	PackedSprite[]	sprites;
	public	float			interval;
	
	public virtual void Start()
	{
		PlayAnimation();
	}
	
	public virtual void PlayAnimation()
	{	
		int now = Time.frameCount;
		for(int i=0; i<sprites.Length; i++)
		{
			PackedSprite sprite = sprites[i];
			
			Random.seed = i + now;
			sprite.PlayAnim(0, Random.Range(0, 3));
		}
		
		Invoke("PlayAnimation", interval);
	}
}
