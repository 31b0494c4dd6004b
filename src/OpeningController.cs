/*
 * Opening screen that, once OnAnimationFinish is called, covers the screen with an invisible
 * button. A tap runs the delegate set by SetDelegate and destroys this object, or replays the
 * animation when no delegate is set.
 */
using UnityEngine;

[System.Serializable]
public class OpeningController : MonoBehaviour
{
	private MonoBehaviour			mDelegate;
	private Boo.Lang.ICallable		delegateMethod;
	
	private bool				isAnimationFinish;
	private Rect				area;
	
	public virtual void Start() {
		// Screen size is read only once, so the button keeps its size from Start.
		area = new Rect( 0, 0, Screen.width, Screen.height );
	}
	
	public virtual void SetDelegate(MonoBehaviour mono, Boo.Lang.ICallable func) {
		mDelegate = mono;
		delegateMethod = func;
	}
	
	public virtual void OnAnimationFinish() {
		isAnimationFinish = true;
	}
	
	public virtual void OnGUI() {
		if( !isAnimationFinish ) {
			return;
		}
		GUI.backgroundColor = Color.clear;
		if( GUI.Button(area, string.Empty)) {
			GotoMap();	
		}
	}
	
	public virtual void GotoMap() {
		Debug.Log("GotoMap");
		if( delegateMethod != null ) {
			delegateMethod.Call(new object[0]);
			Destroy(gameObject);
		} else {
			animation.Play();
		}
	}
}
