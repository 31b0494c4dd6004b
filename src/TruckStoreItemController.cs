/*
 * Fills one owned-truck row in the store list. It finds the row's labels and icons by child name
 * and shows the image, name with durability, capacity, speed rank and a single price. On tap it
 * dispatches TruckStoreItemSelectedEvent with its vehicle. The vehicle is kept so the row is
 * redrawn when it is enabled again.
 */
using UnityEngine;
using System;

[Serializable]
public class TruckStoreItemController : MonoBehaviour {
  private UIListItemContainer item;
  private Transform iconBox;
  private SpriteText nameText;
  private SpriteText maxLoadText;
  private SpriteText coinText;
  private SpriteText cashText;
  private PackedSprite coinIcon;
  private PackedSprite cashIcon;
  private PackedSprite speedLevel;
  private VehicleModel.MasterVehicle itemData;
  
  public void OnEnable() {
    GameObject parent = transform.parent.gameObject;
    // ItemSet reads item, so it needs OnEnable to have set item first.
    item = (UIListItemContainer)parent.GetComponent("UIListItemContainer");
    // The first enable has no vehicle yet; later enables redraw from the stored one.
    if(itemData==null) return;
    ItemSet(itemData);
  }
  
  public void ItemSet(VehicleModel.MasterVehicle vehicle){
    itemData=vehicle;
    int id = vehicle.id;
    string name = vehicle.name;
    int coin = vehicle.coin;
    int cash = vehicle.cash;
    int capacity = vehicle.capacity;
    int durability = vehicle.durability;
    iconBox = item.transform.Find("IconBox");
    nameText = item.transform.Find("NameText").GetComponent("SpriteText") as SpriteText;
    maxLoadText = item.transform.Find("MaxLoadText").GetComponent("SpriteText") as SpriteText;
    coinText = item.transform.Find("CoinText").GetComponent("SpriteText") as SpriteText;
    cashText = item.transform.Find("CashText").GetComponent("SpriteText") as SpriteText;
    coinIcon = item.transform.Find("CoinIcon").GetComponent("PackedSprite") as PackedSprite;
    cashIcon = item.transform.Find("CashIcon").GetComponent("PackedSprite") as PackedSprite;
    speedLevel = item.transform.Find("SpeedLevel").GetComponent("PackedSprite") as PackedSprite;
    speedLevel.PlayAnim("Normal",vehicle.SpeedRank());
    
   	// Removes the previous image so refilling the row does not stack icons.
   	foreach(Transform child in iconBox.transform){
   		GameObject.Destroy(child.gameObject);
   	}      
		//画像表示
		GameObject imageObject = GameObjectUtil.InstantiateSpriteFromPath("Images/Vehicles/Track/" + id, Vector3.zero, iconBox.transform, "GUI");
		imageObject.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
		
		//耐久ここでセット
		string durabilityComma = FormatterUtil.comma(durability);
		// Both sides of the slash show the same formatted durability, so the name always reads as
		// full.
		if(name!=null) nameText.Text = name+" "+durabilityComma+"/"+durabilityComma;
		maxLoadText.Text = FormatterUtil.comma(capacity);
		
		// All price texts and icons are set to z = 1 first; only the chosen currency is brought
		// forward to z = -1.
		ChangeZ(coinText.transform,1);
		ChangeZ(cashText.transform,1);
		ChangeZ(coinIcon.transform,1);
		ChangeZ(cashIcon.transform,1);
		
		//コインキャッシュ設定
		// Coin takes priority when both prices exist; with both at -1 no price is shown.
		if(coin!=-1){
			coinText.Text = FormatterUtil.comma(coin);
			//通貨類表示
			ChangeZ(coinText.transform,-1);
			ChangeZ(coinIcon.transform,-1);
		}else if(cash!=-1){
			cashText.Text = FormatterUtil.comma(cash);
			//通貨類表示
			ChangeZ(cashText.transform,-1);
			ChangeZ(cashIcon.transform,-1);
		}
  }
  
  public void SelectButtonTap() {
    SoundManager.SE("select");
    VehicleModel.MasterVehicle vehicle=itemData;
    // TruckStoreController receives this and opens the matching confirm alert.
    EventDispatcher.dispatchEvent<VehicleModel.MasterVehicle>("TruckStoreItemSelectedEvent", vehicle);
    //ここで親へイベント通知実施
  }
  
  public void ChangeZ(Transform target, int z){
    // Keeps x and y and replaces only the local z.
    target.transform.localPosition = new Vector3(target.transform.localPosition.x,target.transform.localPosition.y,z);
  }
  
  public void Main(){}
}
