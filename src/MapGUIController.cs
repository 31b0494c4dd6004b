using UnityEngine;
using System.Collections;

/// <summary>
/// The map GUI scene's listener for the map GUI events that no panel registers itself; it hands
/// each one to the panel its name and that panel's handlers point at (the sources lack it).
///   MapTopEvent(type)            → MapTopController.ButtonsOn (a panel went back to the top); after "SHIPPING"
///                                  and "RESULTS_PARTNER" (the shipping flow a quest pick started has ended)
///                                  also MapShippingEvent(false), which takes MapController out of quest selection
///   MapWIPStartEvent             → MapTopController.ButtonsOff, MapWIPController.MapWIP
///   MapDecoStartEvent            → MapTopController.ButtonsOff, MapDecoController (loaded: Start → MapDeco; after: MapDeco)
///   MapSpotDetailEvent(spot)     → MapTopController.ButtonsOff, MapInfoController.Open(spot)
///   MapSpotClickEvent(list)      → MapTopController.ButtonsOff, MapResultsController.MapList(list)
///   MapCarryingEvent(list)       → MapTopController.ButtonsOff, MapTransportingController.MapTransporting(list)
///   MapShippingEvent(Hashtable)  → MapShippingController.QuestMapSelectEvent (the first quest pick;
///                                  later picks go there as QuestMapSelectEvent; a bool value only
///                                  switches MapController's mode)
///   MapResultsEvent{actionType, value} → MapResultsController: CallFinishShipping → MapResult(shipping),
///                                  CallFinishRelay → MapResult(claimable), Retire → MapResultRetire(shipping)
///   MapResultsPartnerEvent(quest) → MapResultsController.MapResult(quest), then MapShippingEvent(false) (the
///                                  partner quest's flow has ended; sent after quest/buy_bouquet, so the quests
///                                  reloaded on leaving quest selection are those after the purchase)
///   MapResultsLevelupEvent, CheerLevelupEvent (LevelUpResponse) → MapResultsController.MapResultLevelup
///   MapShippingReadyEvent        → no hop: MapShippingController sends it from its own Start, which
///                                  runs before the map can be tapped.
/// Both top menus are in the scene: on waking it leaves only the one that fits the map active, the
/// partner's (MapTopPartnerController) on a partner's map and the own one elsewhere; the inactive own
/// top menu is skipped.
/// </summary>
public class MapGUIController : MonoBehaviour
{
	public MapTopController mapTopController;
	public MapTopPartnerController mapTopPartnerController;
	public MapWIPController mapWIPController;
	public MapDecoController mapDecoController;
	public MapInfoController mapInfoController;
	public MapTransportingController mapTransportingController;
	public MapResultsController mapResultsController;
	public MapShippingController mapShippingController;

	static readonly string[] events = { "MapTopEvent", "MapWIPStartEvent", "MapDecoStartEvent", "MapSpotDetailEvent",
		"MapSpotClickEvent", "MapCarryingEvent", "MapShippingEvent", "MapResultsEvent", "MapResultsPartnerEvent",
		"MapResultsLevelupEvent", "CheerLevelupEvent" };

	public virtual void Awake()
	{
		bool partnerMap = GameModels.IsPartnerMap();
		if (mapTopController != null) mapTopController.gameObject.active = !partnerMap;
		if (mapTopPartnerController != null) mapTopPartnerController.gameObject.active = partnerMap;
	}

	public virtual void Start()
	{
		foreach (string e in events) EventDispatcher.addEventListener(e, this, e);
	}

	public virtual void OnDestroy()
	{
		foreach (string e in events) EventDispatcher.removeEventListener(e, this, e);
	}

	void TopOff()
	{
		if (mapTopController != null && mapTopController.gameObject.activeSelf) mapTopController.ButtonsOff();
	}

	public virtual void MapTopEvent(string type)
	{
		if (type == "SHIPPING" || type == "RESULTS_PARTNER") EventDispatcher.dispatchEvent("MapShippingEvent", false);
		if (mapTopController != null && mapTopController.gameObject.activeSelf) mapTopController.ButtonsOn();
	}

	public virtual void MapWIPStartEvent(bool flag)
	{
		TopOff();
		mapWIPController.StartCoroutine(mapWIPController.MapWIP());
	}

	public virtual void MapDecoStartEvent(bool flag)
	{
		TopOff();
		// The decoration GUI waits inactive in the scene; once loaded, its Start enters the mode.
		if (!mapDecoController.gameObject.activeSelf) mapDecoController.gameObject.active = true;
		else mapDecoController.MapDeco();
	}

	public virtual void MapSpotDetailEvent(SpotModel.Spot spot)
	{
		TopOff();
		mapInfoController.StartCoroutine(mapInfoController.Open(spot));
	}

	public virtual void MapSpotClickEvent(ArrayList arr)
	{
		TopOff();
		mapResultsController.MapList(arr);
	}

	public virtual void MapCarryingEvent(ArrayList arr)
	{
		TopOff();
		mapTransportingController.StartCoroutine(mapTransportingController.MapTransporting(arr));
	}

	public virtual void MapShippingEvent(object data)
	{
		Hashtable hash = data as Hashtable;
		if (hash == null) return;
		mapShippingController.QuestMapSelectEvent(hash);
	}

	public virtual void MapResultsEvent(Hashtable data)
	{
		switch ((string)data["actionType"]) {
		case "CallFinishShipping": mapResultsController.MapResult((ShippingModel.Shipping)data["value"]); break;
		case "CallFinishRelay": mapResultsController.MapResult((RelayModel.Claimable)data["value"]); break;
		case "Retire": mapResultsController.MapResultRetire((ShippingModel.Shipping)data["value"]); break;
		}
	}

	public virtual void MapResultsPartnerEvent(QuestModel.Quest quest)
	{
		mapResultsController.MapResult(quest);
		EventDispatcher.dispatchEvent("MapShippingEvent", false);
	}

	public virtual void MapResultsLevelupEvent(LevelUpResponse response)
	{
		mapResultsController.MapResultLevelup(response);
	}

	public virtual void CheerLevelupEvent(LevelUpResponse response)
	{
		mapResultsController.MapResultLevelup(response);
	}
}
