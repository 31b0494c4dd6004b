/*
 * Test GUI with two buttons that spawn a shipping animation starting at vehicle 1 or 501; each
 * logs when its delegate fires.
 */
using UnityEngine;

[System.Serializable]
public class TestShippingAnimation : MonoBehaviour
{
	public ShippingAnimationController	prefab;
	
	public virtual void OnGUI() {
		if( GUI.Button(new Rect( 0, 0, 100, 100 ), "1") ) {
			addAnimation(1);
		}
		
		if( GUI.Button(new Rect( 0, 100, 100, 100 ), "501") ) {
			addAnimation(501);
		}
	}
	
	private void addAnimation(int index) {
		var opening = (ShippingAnimationController)Instantiate(prefab, Vector3.zero, Quaternion.identity);
		// SetDelegate runs before the clone's Start, so Start loads this index.
		opening.SetDelegate(new CallableAction(OnAnimationFinish), index);
	}
	
	protected virtual void OnAnimationFinish() {
		Debug.Log("OnAnimationFinish");
	}
}
