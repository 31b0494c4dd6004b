/*
 * Provides a DoneComplete method whose body is empty, so calling it has no effect.
 */
using UnityEngine;

[System.Serializable]
public class GiftAnimeEvent : MonoBehaviour {
	public GiftAnimeEvent () {}
	
	public virtual void DoneComplete () {
	}
	
	public virtual void Main () {}
}
