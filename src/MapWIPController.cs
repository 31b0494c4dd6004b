/*
 * Drives the WIP map screen: MapWIP always opens the list, and a list selection decides the next
 * step by value type and shipping state. A Shipping that is boosting raises an error alert and
 * stays on the list; a transferred one goes straight to a CallFinishShipping result; any other is
 * loaded into the quest, cheer and cargo controllers and shown in detail. A Claimable relay goes
 * to a CallFinishRelay result. The shipping and relay fields feed the result hash, and tutorial
 * state is advanced as the list and detail panels open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class MapWIPController : MonoBehaviour
{
	public UIPanelManager panels;
	public UIPanelManager naviPanels;
	
	public MapWIPAlertController mapWIPAlertController;
	public MapDetailAlertController mapDetailAlertController;
	public TargetQuestController targetQuestController;
	
	public MapListWIPController mapListWIPController;
	public CargoListWIPController cargoListWIPController;
	public CheerListWIPController cheerListWIPController;
	
	/// <summary>
	/// Set by list selection and the alert events; ButtonTapEvent and the Retire and
	/// CallFinishShipping results read it.
	/// </summary>
	private ShippingModel.Shipping shipping;
	/// <summary>
	/// Set only by a Claimable selection and read only by the CallFinishRelay result.
	/// </summary>
	private RelayModel.Claimable relay;
	
	/// <summary>
	/// Handlers are looked up by method name; OnDestroy removes each of them.
	/// </summary>
	public virtual void Start()
	{
		EventDispatcher.addEventListener ("WipListSelectedEvent", this, "MapListSelectedEvent");
		EventDispatcher.addEventListener ("GasOpenEvent", this, "GasCashOpenEvent");
		EventDispatcher.addEventListener ("CashOpenEvent", this, "GasCashOpenEvent");
		EventDispatcher.addEventListener ("ButtonTapEvent", this, "ButtonTapEvent");
		EventDispatcher.addEventListener ("MapDetailAlertRetireEvent", this, "MapDetailAlertRetireEvent");
		EventDispatcher.addEventListener ("MapDetailAlertSpeedupEvent", this, "MapDetailAlertSpeedupEvent");
		EventDispatcher.addEventListener ("MapWIPFormatEvent", this, "MapWIPFormatEvent");
	}
	
	public virtual void OnDestroy()
	{
		EventDispatcher.removeEventListener ("WipListSelectedEvent", this, "MapListSelectedEvent");
		EventDispatcher.removeEventListener ("GasOpenEvent", this, "GasCashOpenEvent");
		EventDispatcher.removeEventListener ("CashOpenEvent", this, "GasCashOpenEvent");
		EventDispatcher.removeEventListener ("ButtonTapEvent", this, "ButtonTapEvent");
		EventDispatcher.removeEventListener ("MapDetailAlertRetireEvent", this, "MapDetailAlertRetireEvent");
		EventDispatcher.removeEventListener ("MapDetailAlertSpeedupEvent", this, "MapDetailAlertSpeedupEvent");
		EventDispatcher.removeEventListener ("MapWIPFormatEvent", this, "MapWIPFormatEvent");
	}
	
	/// <summary>
	/// Dispatched by GoToEnd and BackToTop to clear the quest and all three lists.
	/// </summary>
	public virtual void MapWIPFormatEvent(bool flag)
	{
		// formatting
		targetQuestController.Format();
		mapListWIPController.ListFormat();
		cargoListWIPController.ListFormat();
		cheerListWIPController.ListFormat();
	}
	
	public virtual IEnumerator MapWIP()
	{
		GoToList();
		yield return new WaitForSeconds(0.3f);
		// Unlike the transporting screen, no data is passed; ListSet is sent on its own after the
		// 0.3-second wait.
		mapListWIPController.SendMessage("ListSet");
	}
	
	public virtual void MapListSelectedEvent(Hashtable data)
	{
		var type = data["value"].GetType();
	 	// Selections of any other type are ignored and the panels stay as they are.
	 	if(type == typeof(ShippingModel.Shipping))
		{
			shipping = data["value"] as ShippingModel.Shipping; 
			
			// Boosting is checked before transferred, so a shipping that is both gets the error
			// alert.
			if(shipping.is_boosting){
				mapWIPAlertController.Error();
			} else {
				if(shipping.is_transferred) {
					GoToResult("CallFinishShipping");		
				}else{
					// get quest data
					ShippingToQuest.GetActiveQuest(shipping, new CallableAction<QuestModel.ActiveQuest>((QuestModel.ActiveQuest activeQuest) => {
						targetQuestController.SetQuest(activeQuest);
						targetQuestController.SetCargoes(activeQuest, null);
					}));
					
					cheerListWIPController.SendMessage("ListSet", shipping);
					cargoListWIPController.SendMessage("ListSet", shipping);
					GoToDetail();
				}
			}
			
		} else if(type == typeof(RelayModel.Claimable))
		{
			relay = data["value"] as RelayModel.Claimable; 
			GoToResult("CallFinishRelay");
		}
	}

	public virtual void GoToList()
	{	
		// State "11" continues as "11"; any other current state continues as "7".
		if (TutorialController.GetCurrentState() == "11")
			TutorialController.ShippingContinueState ("11");
		else
			TutorialController.ShippingContinueState ("7");

		CommonGUIController.GasCashSwitch (false);
		panels.BringIn ("MapListPanel");
		naviPanels.BringIn ("NaviListPanel");
		mapListWIPController.StartCoroutine (mapListWIPController.Review());
	}

	public virtual void GoToDetail()
	{
		TutorialController.ShippingContinueState ("8");
 		panels.BringIn ("MapDetailPanel");
		naviPanels.BringIn ("NaviDetailPanel");
	}
	
	public virtual void GoToEnd()
	{
		EventDispatcher.dispatchEvent<bool> ("MapWIPFormatEvent", true);
		panels.Dismiss (UIPanelManager.MENU_DIRECTION.Left);
		naviPanels.Dismiss (UIPanelManager.MENU_DIRECTION.Left);
		EventDispatcher.dispatchEvent<string> ("MapTopEvent", "WIP");
	}
	
	/// <summary>
	/// The two finish results carry the shipping or the relay as value; Retire carries the shipping
	/// from the alert; other types only dismiss the panels.
	/// </summary>
	public virtual void GoToResult(string type)
	{
		panels.Dismiss (UIPanelManager.MENU_DIRECTION.Left);
		naviPanels.Dismiss (UIPanelManager.MENU_DIRECTION.Left);
		
		Hashtable hash = null;
		switch(type)
		{
		case "CallFinishShipping":
			hash = new Boo.Lang.Hash { {"type", "WIP"}, {"actionType", type}, {"value", shipping} };
			EventDispatcher.dispatchEvent<Hashtable>("MapResultsEvent", hash);
			break;
		case "CallFinishRelay":
			hash = new Boo.Lang.Hash { {"type", "WIP"}, {"actionType", type}, {"value", relay} };
			EventDispatcher.dispatchEvent<Hashtable>("MapResultsEvent", hash);
			break;
		case "Retire":
			hash = new Boo.Lang.Hash { {"type", "WIP"}, {"actionType", type}, {"value", shipping} };
			EventDispatcher.dispatchEvent<Hashtable>("MapResultsEvent", hash);
			break;
		}
	}

	public virtual void BackToList()
	{
		SoundManager.SE ("cancel_back");
		panels.BringIn ("MapListPanel", UIPanelManager.MENU_DIRECTION.Right);
		naviPanels.BringIn ("NaviListPanel", UIPanelManager.MENU_DIRECTION.Right);
		// The detail controllers are cleared after the list is back, so the next selection starts
		// from empty.
		mapListWIPController.StartCoroutine (mapListWIPController.Review());
		
		targetQuestController.Format();
		cheerListWIPController.ListFormat();
		cargoListWIPController.ListFormat();
	}
	
	public virtual void BackToDetail()
	{
		panels.BringIn ("MapDetailPanel", UIPanelManager.MENU_DIRECTION.Right);
		naviPanels.BringIn ("NaviDetailPanel", UIPanelManager.MENU_DIRECTION.Right);
	}
	
	/// <summary>
	/// Same exit as GoToEnd, but with a cancel sound and Right-direction dismissal.
	/// </summary>
	public virtual void BackToTop()
	{
		SoundManager.SE ("cancel_back");
		EventDispatcher.dispatchEvent<bool> ("MapWIPFormatEvent", true);
		panels.Dismiss (UIPanelManager.MENU_DIRECTION.Right);
		naviPanels.Dismiss (UIPanelManager.MENU_DIRECTION.Right);
		EventDispatcher.dispatchEvent<string> ("MapTopEvent", "WIP");
	}

	public virtual void ButtonTapEvent(string type)
	{
		// Transferred shippings always get the Transferred alert; otherwise only Retire and
		// Speedup act.
		if(shipping.is_transferred) 
		{
			mapDetailAlertController.Transferred(shipping);
		} else {
			switch(type)
			{
			case "Retire":	
				mapDetailAlertController.Retire(shipping);
				break;
			case "Speedup":                  
				mapDetailAlertController.Speedup(shipping);
				break;
			}
		}

	}
	
	public virtual void MapDetailAlertRetireEvent(ShippingModel.Shipping shipping)
	{
		// Stores the alert's shipping so the Retire result carries it.
		this.shipping = shipping;
		GoToResult ("Retire");
	}
	
	public virtual void MapDetailAlertSpeedupEvent(ShippingModel.Shipping shipping)
	{
		this.shipping = shipping;
		GoToEnd ();
	}
	
	public virtual void GasCashOpenEvent(bool flag)
	{
		// Only a false flag acts: it raises the map shield and calls GasCashSwitch(false).
		if(flag) return;
		EventDispatcher.dispatchEvent<bool> ("MapShieldActiveEvent", true);
		CommonGUIController.GasCashSwitch (false);
	}
}
