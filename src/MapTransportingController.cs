/*
 * Drives the transporting map screen: MapTransporting takes an ArrayList of shippings and shows
 * either a selectable list (more than one) or the detail of the single shipping, filling the
 * quest, cheer and cargo sub-controllers. The shipping field holds the shipping in view; list
 * selection and the alert events replace it, and button taps and the result hash read it.
 * Navigation moves the content and navigation panel managers in step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class MapTransportingController : MonoBehaviour
{
	public UIPanelManager panels;
	public UIPanelManager naviPanels;
	
	public MapDetailAlertController mapDetailAlertController;
	public TargetQuestController targetQuestController;
	
	public MapListTransportingController mapListTransportingController;
	public CargoListTransportingController cargoListTransportingController;
	public CheerListTransportingController cheerListTransportingController;
	
	/// <summary>
	/// Shipping shown in detail; ButtonTapEvent and GoToResult read it, so MapTransporting, a list
	/// selection or an alert event must set it first.
	/// </summary>
	private ShippingModel.Shipping shipping;
	/// <summary>
	/// Count from the last MapTransporting call; BackToList returns to the list only when it
	/// exceeds 1.
	/// </summary>
	private int transportingArrLen;
	
	/// <summary>
	/// Handlers are found by method name, and OnDestroy removes each registration; GasOpenEvent and
	/// CashOpenEvent share one handler.
	/// </summary>
	public virtual void Start()
	{
		EventDispatcher.addEventListener ("TransportingListSelectedEvent", this, "MapListSelectedEvent");
		EventDispatcher.addEventListener ("GasOpenEvent", this, "GasCashOpenEvent");
		EventDispatcher.addEventListener ("CashOpenEvent", this, "GasCashOpenEvent");
		EventDispatcher.addEventListener ("ButtonTapEvent", this, "ButtonTapEvent");
		EventDispatcher.addEventListener ("MapDetailAlertRetireEvent", this, "MapDetailAlertRetireEvent");
		EventDispatcher.addEventListener ("MapDetailAlertSpeedupEvent", this, "MapDetailAlertSpeedupEvent");
		EventDispatcher.addEventListener ("MapTransportingFormatEvent", this, "MapTransportingFormatEvent");
	}
	
	public virtual void OnDestroy()
	{
		EventDispatcher.removeEventListener ("TransportingListSelectedEvent", this, "MapListSelectedEvent");
		EventDispatcher.removeEventListener ("GasOpenEvent", this, "GasCashOpenEvent");
		EventDispatcher.removeEventListener ("CashOpenEvent", this, "GasCashOpenEvent");
		EventDispatcher.removeEventListener ("ButtonTapEvent", this, "ButtonTapEvent");
		EventDispatcher.removeEventListener ("MapDetailAlertRetireEvent", this, "MapDetailAlertRetireEvent");
		EventDispatcher.removeEventListener ("MapDetailAlertSpeedupEvent", this, "MapDetailAlertSpeedupEvent");
		EventDispatcher.removeEventListener ("MapTransportingFormatEvent", this, "MapTransportingFormatEvent");
	}
	
	/// <summary>
	/// Runs on MapTransportingFormatEvent, which GoToEnd and BackToTop dispatch, clearing the quest
	/// and the three lists when the screen is left.
	/// </summary>
	public virtual void MapTransportingFormatEvent(bool flag)
	{
		// formatting
		targetQuestController.Format();
		mapListTransportingController.ListFormat();
		cargoListTransportingController.ListFormat();
		cheerListTransportingController.ListFormat();
	}
	
	public virtual IEnumerator MapTransporting(ArrayList arr)
	{
		// For example, two shippings take the list branch, while one takes the detail branch,
		// which reads arr[0] as the shipping.
		transportingArrLen = arr.Count;
		if (transportingArrLen > 1)
			{
				// show list
				GoToList();
				yield return new WaitForSeconds(0.3f);
				mapListTransportingController.SendMessage("ListSet", arr);
			}else{
				// show detail
				GoToDetail();
				yield return new WaitForSeconds(0.3f);
				
				// get quest data
				shipping = (ShippingModel.Shipping)arr[0];
				// The quest is applied when the callback runs, while the cheer and cargo lists
				// below are set from the shipping directly.
				ShippingToQuest.GetActiveQuest(shipping, new CallableAction<QuestModel.ActiveQuest>((QuestModel.ActiveQuest activeQuest) => {
					targetQuestController.SetQuest(activeQuest);
					targetQuestController.SetCargoes(activeQuest, null);
				}));
				cheerListTransportingController.SendMessage("ListSet", shipping);
				cargoListTransportingController.SendMessage("ListSet", shipping);
			}
	}
	
	/// <summary>
	/// A value of any other type leaves the previous shipping in place, but the detail panel is
	/// still brought in.
	/// </summary>
	public virtual void MapListSelectedEvent(Hashtable data)
	{
		var type = data["value"].GetType();
	 	if(type == typeof(ShippingModel.Shipping))
		{
			shipping = data["value"] as ShippingModel.Shipping; 
		}
		
		GoToDetail();
	}

	public virtual void GoToList()
	{
		CommonGUIController.GasCashSwitch (false);
		panels.BringIn ("MapListPanel");
		naviPanels.BringIn ("NaviListPanel");
		mapListTransportingController.StartCoroutine (mapListTransportingController.Review());
	}
	
	public virtual void GoToDetail()
	{
		CommonGUIController.GasCashSwitch (false);
 		panels.BringIn ("MapDetailPanel");
		naviPanels.BringIn ("NaviDetailPanel");
	}
	
	/// <summary>
	/// Leaves forward (Left): clears the sub-controllers through the format event, dismisses both
	/// panel sets and tells the map top screen to show the TRANSPORTING state.
	/// </summary>
	public virtual void GoToEnd()
	{
		EventDispatcher.dispatchEvent<bool> ("MapTransportingFormatEvent", true);
		panels.Dismiss (UIPanelManager.MENU_DIRECTION.Left);
		naviPanels.Dismiss (UIPanelManager.MENU_DIRECTION.Left);
		EventDispatcher.dispatchEvent<string> ("MapTopEvent", "TRANSPORTING");
	}
	
	public virtual void GoToResult(string type)
	{
		panels.Dismiss (UIPanelManager.MENU_DIRECTION.Left);
		naviPanels.Dismiss (UIPanelManager.MENU_DIRECTION.Left);
		
		Hashtable hash = null;
		// Only Retire is handled; any other type dismisses the panels and dispatches nothing.
		switch(type)
		{
		case "Retire":
			hash = new Boo.Lang.Hash { {"type", "TRANSPORTING"}, {"actionType", type}, {"value", shipping} };
			EventDispatcher.dispatchEvent<Hashtable>("MapResultsEvent", hash);
			break;
		}
	}

	public virtual void BackToList()
	{
		// With one shipping no list was shown, so going back leaves the screen entirely through
		// BackToTop.
		if (transportingArrLen > 1) {
			// show list
			SoundManager.SE ("cancel_back");
			panels.BringIn ("MapListPanel", UIPanelManager.MENU_DIRECTION.Right);
			naviPanels.BringIn ("NaviListPanel", UIPanelManager.MENU_DIRECTION.Right);
			mapListTransportingController.StartCoroutine (mapListTransportingController.Review());
		} else {
			BackToTop ();
		}	
	}
	
	public virtual void BackToDetail()
	{
		panels.BringIn ("MapDetailPanel", UIPanelManager.MENU_DIRECTION.Right);
		naviPanels.BringIn ("NaviDetailPanel", UIPanelManager.MENU_DIRECTION.Right);
	}
	
	public virtual void BackToTop()
	{
		SoundManager.SE ("cancel_back");
		EventDispatcher.dispatchEvent<bool> ("MapTransportingFormatEvent", true);
		panels.Dismiss (UIPanelManager.MENU_DIRECTION.Right);
		naviPanels.Dismiss (UIPanelManager.MENU_DIRECTION.Right);
		EventDispatcher.dispatchEvent<string> ("MapTopEvent", "TRANSPORTING");
	}

	public virtual void ButtonTapEvent(string type)
	{
		// A transferred shipping always gets the Transferred alert, whatever button was tapped;
		// otherwise only Retire and Speedup do anything.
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
		// The alert's shipping replaces the stored one so the result hash carries it.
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
