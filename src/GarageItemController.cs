/*
 * Fills one garage list row with a truck's picture and state banner, and reports taps on trucks
 * that are not in use. OnEnable finds the row container on the parent, which ItemSet needs, and
 * reapplies the last stored truck so a re-enabled row is drawn again.
 */
using UnityEngine;

using static VehicleModel;

[System.Serializable]
public class GarageItemController : MonoBehaviour {
	private UIListItemContainer item;
	private Transform itemBox;
	private PackedSprite banner;
	private Vehicle itemData;
	private bool useingFlag;
	
	public GarageItemController () {}
	
	public virtual void OnEnable () {
		GameObject target = this.transform.parent.gameObject;
		item = target.GetComponent("UIListItemContainer") as UIListItemContainer;
		if ( this.itemData == null ) return;
		this.ItemSet ( this.itemData, this.useingFlag );
	}
		
	public virtual void ItemSet ( Vehicle vehicle, bool useingFlag ) {
		this.itemData = vehicle;
		this.useingFlag = useingFlag;
		string id = vehicle.id;
		int master_id = vehicle.master_id;
		string name = vehicle.name;
		int capacity = vehicle.capacity;
		int speed = vehicle.speed;
		int mileage = vehicle.mileage;
		int remaining = vehicle.remaining;
		
		itemBox = item.transform.Find("ItemBox");
		banner = item.transform.Find("Banner").GetComponent("PackedSprite") as PackedSprite;
		
		// In-use trucks show banner frame 1 when no remaining life is left and frame 0 otherwise;
		// free trucks hide the banner.
		if ( useingFlag ) {
			if ( remaining <= 0 ) {
				banner.PlayAnim( "State", 1 );
			} else {
				banner.PlayAnim( "State", 0 );
			}
		} else {
			banner.gameObject.active = false;
		}
		
		// Old sprites are cleared before the new one is loaded, so a reused row shows one truck;
		// master_id 3 loads Images/Vehicles/Track/3.
		foreach ( Transform child in itemBox.transform ) Destroy( child.gameObject );
		
		GameObject itemBoxChild = GameObjectUtil.InstantiateSpriteFromPath( "Images/Vehicles/Track/"+master_id, new Vector3(0,0,0), itemBox.transform, "GUI" );
	}
		
	public virtual void SelectButtonTap () {
		if ( !useingFlag ) {
			SoundManager.SE("select");
			EventDispatcher.dispatchEvent( "GarageListSelectedEvent", this.itemData );
		}
	}
	
	public virtual void Main () {}
}
