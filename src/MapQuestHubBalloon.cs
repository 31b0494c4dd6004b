/*
 * Base map balloon. ShowArrow toggles the arrow and plays the component's "select" animation, and
 * BallonAnimation starts or stops the assigned balloon animation; both log their argument.
 */
using UnityEngine;

[System.Serializable]
public class MapQuestHubBalloon : MonoBehaviour
{
	public Transform	arrow;
	public Animation	ballonAnim;
	
	public Transform container;
	
	
	public virtual void ShowArrow(bool b) {
		arrow.gameObject.SetActiveRecursively(b);
		animation.Play("select");
		
		Debug.Log("ShowArrow:" + b);
	}
	
	public virtual void BallonAnimation(bool b) {
		if( b ) {
			ballonAnim.Play();
		} else {
			ballonAnim.Stop();
		} 
		Debug.Log("BallonAnimation:" + b);
	}
}
