/*
 * Fills one locked vehicle entry in a store list from a MasterVehicle. OnEnable fetches the parent
 * UIListItemContainer and, once data has been stored, redraws the entry. ItemSet looks up the
 * entry's labels and icon box by child name on that container, so OnEnable must have run first.
 * SelectButtonTap sends the stored vehicle in TruckStoreItemSelectedEvent.
 */
using UnityEngine;

public class TruckStoreLockItemController : MonoBehaviour
{
	private UIListItemContainer item;
	private Transform iconBox;
	private SpriteText nameText;
	private SpriteText maxLoadText;
	private SpriteText coinCashText;
	private SpriteText requiresLevelText;
	private PackedSprite cashIcon;
	private PackedSprite speedLevel;

	private VehicleModel.MasterVehicle itemData = null;
	
	public virtual void OnEnable()
	{
		var parent = transform.parent.gameObject;
		item = parent.GetComponent("UIListItemContainer") as UIListItemContainer;
		
		// There is nothing to redraw before the first ItemSet. After that, re-enabling the entry
		// repeats ItemSet with the same vehicle.
		if (itemData == null) return;
		ItemSet(itemData);
	}
	
	public virtual void ItemSet(VehicleModel.MasterVehicle vehicle)
	{
		itemData = vehicle;
		
		int vehicle_id = vehicle.id;
		string name = vehicle.name;
		int coin = vehicle.coin;
		int cash = vehicle.cash;
		int capacity = vehicle.capacity;
		int speed = vehicle.speed;
		int mileage = vehicle.mileage;
		int durability = vehicle.durability;
		bool is_opened = vehicle.is_opened;
		int cash_to_open = vehicle.cash_to_open;
		int level_to_open = vehicle.level_to_open;
		
		// Each named child must exist under the container. Otherwise Find returns null and the
		// GetComponent call on it throws.
		iconBox = item.transform.Find("IconBox");
		nameText = item.transform.Find("NameText").GetComponent("SpriteText") as SpriteText;
		maxLoadText = item.transform.Find("MaxLoadText").GetComponent("SpriteText") as SpriteText;
		coinCashText = item.transform.Find("CoinCashText").GetComponent("SpriteText") as SpriteText;
		requiresLevelText = item.transform.Find("RequiresLevelText").GetComponent("SpriteText") as SpriteText;		
		cashIcon = item.transform.Find("CashIcon").GetComponent("PackedSprite") as PackedSprite;
		speedLevel = item.transform.Find("SpeedLevel").GetComponent("PackedSprite") as PackedSprite;
		speedLevel.PlayAnim("Normal", vehicle.SpeedRank());
		
		//アイコン
		GameObject imageObject = null;
		// Old icons are destroyed before the new sprite is added under IconBox at 0.4 scale, so
		// repeated ItemSet calls do not pile icons up.
		foreach(Transform child in iconBox.transform) {
			GameObject.Destroy(child.gameObject);
		}
		imageObject = GameObjectUtil.InstantiateSpriteFromPath("Images/Vehicles/Track/" + vehicle_id.ToString(), new Vector3(0,0,0), iconBox.transform, "GUI");
		imageObject.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
		
		//名前
		var durabilityText = FormatterUtil.comma(durability);
		// The same formatted durability fills both sides of the slash after the name.
		if (name != null) nameText.Text = name + " " + durabilityText + "/" + durabilityText;
				
		//最大積載量
		if (capacity != null) maxLoadText.Text = FormatterUtil.comma(capacity);
		
		//コインキャッシュ
		coinCashText.Text = FormatterUtil.comma(cash_to_open);
		
		//解放に必要なレベル
		requiresLevelText.Text = FormatterUtil.comma(level_to_open);
	}
	
	
	public virtual void SelectButtonTap()
	{
		SoundManager.SE("select");
		
		VehicleModel.MasterVehicle data = itemData;
		EventDispatcher.dispatchEvent<VehicleModel.MasterVehicle>("TruckStoreItemSelectedEvent", data);
	}
	
	//機能--------------
	public virtual void ChangeZ(Transform target, int z)
	{
		// Only the local z changes; x and y are kept.
		target.transform.localPosition = new Vector3(target.transform.localPosition.x, target.transform.localPosition.y, z);
	}
}
