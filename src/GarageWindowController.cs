/*
 * Shows the details of a truck picked in the garage list and starts its sale. Start hides the
 * shield and dismisses the panel, then listens for GarageListSelectedEvent until OnDestroy. The
 * shield's active state marks the window as open, and SaleButtonTap hands the last selected truck
 * and its master entry to GarageAlertController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using static VehicleModel;
using static UserModel;

[System.Serializable]
public class GarageWindowController : MonoBehaviour {
	public GameObject window;
	public GameObject shield;
	public GarageAlertController garageAlertController;
	public SpriteText nameText;
	public SpriteText maxLoadText;
	public SpriteText lifeText;
	public PackedSprite speedLevel;
	private UIInteractivePanel windowPanel;
	private Vehicle vehicle;
	private MasterVehicle masterVehicle;
	
	public GarageWindowController () {}
	
	public virtual void Start () {
		this.shield.gameObject.active = false;
		this.windowPanel = this.window.GetComponent<UIInteractivePanel>();
		this.windowPanel.Dismiss();
		EventDispatcher.addEventListener( "GarageListSelectedEvent", this, "GarageListSelectedEvent" );
	}
	
	public virtual void OnDestroy () {
		EventDispatcher.removeEventListener( "GarageListSelectedEvent", this, "GarageListSelectedEvent" );
	}
	
	/// <summary>
	/// The master entry for master_id comes from the master vehicles that
	/// GarageListController.ListSet loads before the trucks.
	/// </summary>
	public virtual void GarageListSelectedEvent ( Vehicle vehicle ) {
		this.vehicle = vehicle;
		string id = vehicle.id;
		int master_id = vehicle.master_id;
		string name = vehicle.name;
		int capacity = vehicle.capacity;
		int speed = vehicle.speed;
		int mileage = vehicle.mileage;
		int remaining = vehicle.remaining;
		Dictionary<int, MasterVehicle> masterVehicleList = GameModels.user.MasterVehicles();
		// A master_id missing from the dictionary throws KeyNotFoundException, so the window is
		// not filled or shown.
		this.masterVehicle = masterVehicleList[master_id];
		
		this.nameText.Text      = name;
		this.maxLoadText.Text   = FormatterUtil.comma(capacity);
		// Life reads remaining, a slash, then the master durability, each passed through
		// FormatterUtil.comma; the speed rank picks the frame of the Normal animation.
		this.lifeText.Text      = FormatterUtil.comma(remaining) + "/" + FormatterUtil.comma(this.masterVehicle.durability);
		this.speedLevel.PlayAnim( "Normal", vehicle.SpeedRank() );
		
		this.shield.gameObject.active = true;
		this.windowPanel.BringIn();
	}
	
	public virtual void CloseButtonTap () {
		// GarageController.GarageUpdate calls this after every sell or buy, so a window that is
		// already closed returns here without a sound.
		if ( !this.shield.gameObject.active ) return;
		SoundManager.SE("cancel_back");
		this.shield.gameObject.active = false;
		this.windowPanel.Dismiss();
	}
	
	public virtual void SaleButtonTap () {
		SoundManager.SE("select");
		this.garageAlertController.Sale( this.vehicle, this.masterVehicle );
	}
	
	public virtual void Main () {}
}
