/*
 * Plays a shipping animation for one vehicle sprite. When the animation ends or the screen is
 * tapped, it runs its delegate and destroys itself. Start loads the vehicle for the index stored
 * by SetDelegate, or index 0 if none was set.
 */
using UnityEngine;

[System.Serializable]
public class ShippingAnimationController : MonoBehaviour
{
	public Transform			vehileContainer;
	
	private Boo.Lang.ICallable	delegateMethod;
	
	private int					vehicle_index;
	private bool				isAnimationFinish;
	private Rect				area;
	
	public virtual void Start() {
		area = new Rect( 0, 0, Screen.width, Screen.height );
		setVehicle(vehicle_index);
	}
	
	public virtual void OnDestroy() {
		delegateMethod = null;
	}
	
	/// <summary>
	/// Moves on to the next vehicle, jumping from 20 to 501. Only the container's first child is
	/// destroyed before the new sprite is added, and the animation then replays with this method as
	/// the delegate.
	/// </summary>
	public virtual void OnFinish() {
		Debug.Log("OnFinish");
		vehicle_index++;
		if( vehicle_index == 21 ) {
			vehicle_index = 501;
		}
		
		foreach( Transform vehicle in vehileContainer ) {
			Destroy(vehicle.gameObject);
			break;
		}
		setVehicle(vehicle_index);
				
		SetDelegate(new CallableAction(OnFinish), vehicle_index);
		animation.Play();
	}
	
	public virtual void SetDelegate(Boo.Lang.ICallable func, int index) {
		delegateMethod = func;
		vehicle_index = index;
	}
	
	private void setVehicle(int index) {
		vehicle_index = index;
		var icon = GameObjectUtil.InstantiateSpriteFromPath("Images/Vehicles/Track/" + index, Vector3.zero, vehileContainer, "GUI");
		icon.transform.localScale = new Vector3(1,1,1);
	}
	
	public virtual void OnAnimationFinish() {
		// Blocks a second call, such as a tap after the animation event, so the delegate runs and
		// the object is destroyed only once.
		if( isAnimationFinish ) return;
		isAnimationFinish = true;
		if( delegateMethod != null ) {
			delegateMethod.Call(new object[0]);
		} else {
			Debug.LogError("Set delegate");
		}
		Destroy(gameObject);
	}
	
	public virtual void OnGUI() {
		GUI.backgroundColor = Color.clear;
		if( GUI.Button(area, string.Empty)) {
			OnAnimationFinish();	
		}
	}
	
	public virtual void GotoMap() {
		Debug.Log("GotoMap");
		if( delegateMethod != null ) {
			delegateMethod.Call(new object[0]);
		} else {
			animation.Play();
		}
	}
}
