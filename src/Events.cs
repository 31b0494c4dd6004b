/// <summary>
/// Gives each event in the program a fixed string name, kept as public constants grouped under
/// comments naming the area they belong to. The class has no fields, methods or state, and every
/// value is distinct, so no two constants stand for the same event.
/// </summary>
public class Events
{
	/// <summary>
	/// These are C# const values, so their text is copied into each compiled caller; changing a
	/// value means rebuilding any other assembly that uses it, or that assembly keeps the old text.
	/// </summary>
	public const string SOCKET_READY = "socketReady";
	
	// Server.cs
	
	public const string UPDATE = "update";
	/// <summary>
	/// Values in this group, like SOCKET_READY, are lowercase camelCase with no Event suffix,
	/// unlike most names further down.
	/// </summary>
	public const string DISCONNECT = "disconnect";
	public const string CONNECT_FAILED = "connectFailed";
	public const string PURCHASE_COMPLETED = "purchaseCompleted";
	public const string CASH_ADDED = "cashAdded";
	
	// Maps.cs
	
	public const string SHIELD = "ShieldEvent";
	public const string MAP_SHIELD_ACTIVE = "MapShieldActiveEvent";
	public const string MAP_SHADOW_ACTIVE = "MapShadowActiveEvent";
	public const string WIPE_EVENT = "WipeEvent";
	
	// NetBase.cs
	
	public const string ADD_PARTNER = "AddPartnerEvent";
	public const string GAS_OPEN = "GasOpenEvent";
	public const string CASH_OPEN = "CashOpenEvent";
	
	// Map.cs
	
	public const string MAP_READY = "MapReadyEvent";
	public const string MAP_WIPE_READY = "MapWipeReadyEvent";
	public const string MAP_CARRYING = "MapCarryingEvent";
	public const string MAP_SPOT_CLICK = "MapSpotClickEvent";
	public const string MAP_SPOT_DETAIL = "MapSpotDetailEvent";
	public const string MAP_SPOT_UPGRADE = "MapSpotUpgradeEvent";
	public const string CHEER_LEVELUP = "CheerLevelupEvent";
	public const string QUEST_GUI_SELECT = "QuestGUISelectEvent";
	public const string QUEST_MAP_SELECT = "QuestMapSelectEvent";
	public const string QUEST_SHOW = "QuestShowEvent";
	/// <summary>
	/// This value breaks the pattern of its neighbours: it spells out Decoration and has no Event
	/// suffix.
	/// </summary>
	public const string MAP_DECO_GET = "MapDecorationGet";
	
	// Item
	public const string DECORATION_GUI = "DecorationGUIEvent";
	public const string DECORATION_MAP = "DecorationMapEvent";
	public const string NEW_DECO_PUT = "NewDecoPutEvent";
	
	// GUI.cs
	
	public const string MAP_SHIPPING = "MapShippingEvent";
	public const string MAP_DECO = "MapDecoEvent";
	public const string MAP_WIP = "MapWIPEvent";
	public const string MAP_RESULTS = "MapResultsEvent";
	public const string MAP_RESULTS_LEVELUP = "MapResultsLevelupEvent";
	public const string MAP_RESULTS_PARTNER = "MapResultsPartnerEvent";
	public const string MAP_TOP = "MapTopEvent";
	public const string HELPTICKET_SELECTED = "HelpTicketSelectedEvent";
	public const string PARTNER_QUEST_FINISH_SELECTED = "PartnerQuestFinishSelectedEvent";
	public const string UPDATE_SHIPPING_MODEL = "UpdateShippingModelEvent";
	public const string TRANSPORTING_LIST_SELECTED = "TransportingListSelectedEvent";
	public const string WIP_LIST_SELECTED = "WipListSelectedEvent";
	public const string RELAY_ACCEPT = "RelayAcceptEvent";
	public const string DECO_LIST_SELECTED = "DecoListSelectedEvent";
	public const string RESULT_LIST_SELECTED = "ResultListSelectedEvent";
	public const string GARAGE_LIST_SELECTED = "GarageListSelectedEvent";
	public const string CARGO_CATEGORYLIST_SELECTED = "CargoCategoryListSelectedEvent";
	public const string COOPERATION_REQUEST = "CooperationRequestEvent";
	/// <summary>
	/// This keeps the Event suffix like most constants; only the Server.cs group, SOCKET_READY and
	/// MAP_DECO_GET drop it.
	/// </summary>
	public const string PARTNER_REQUEST = "PartnerRequestEvent";
	
	// Friend.cs
	
	public const string RECEIVE_GIFT = "ReceiveGiftEvent";
}
