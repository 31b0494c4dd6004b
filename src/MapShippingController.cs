/*
 * Runs a step-by-step shipping flow on the map screen: pick a quest, then a vehicle, then a route,
 * then play the shipping animation, with a side branch that sends help tickets to partners. Start
 * registers handlers by method name and OnDestroy removes the same ones. GoToEvents and
 * BackToEvents pass each step on to the map scene by dispatching events. The state string records
 * the current step and decides which back method CancelButtonTap runs. Later steps read quest,
 * vehicleItem and the route figures, so QuestSelect, then vehicle selection, then RouteSelect must
 * happen before ShippingStartCheck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MapShippingController : MonoBehaviour
{
	public Transform shield;

	public UIPanelManager headerPanels;

	public UIPanelManager panels;

	public UIPanelManager naviPanels;

	public MapListPartnerController mapListPartnerController;

	public MapMachineListShippingController mapMachineListShippingController;

	public MapPartnerDetailController mapPartnerDetailController;

	public GameObject questBackButton;

	public GameObject questNextButton;

	public GameObject machineBackButton;

	public GameObject machineNextButton;

	public GameObject machineBuyButton;

	public GameObject branchBackButton;

	public GameObject branchNextButton;

	public GameObject routeBackButton;

	public GameObject routeOkButton;

	public GameObject listBackButton;

	public TargetQuestController targetQuestController;

	public PackedSprite mapQuestWindow;

	public SpriteText helpTicketNoText;

	public SpriteText helpTicketText;

	public ShippingAnimationController shippingAnimationController;

	public MapShippingAlertController mapShippingAlertController;

	public MapPartnerDetailAlertController mapPartnerDetailAlertController;

	public MapMachineAlertController mapMachineAlertController;

	public ObjectClone truckStoreClone;

	/// <summary>
	/// Filled by the TruckStore callback with the vehicle list, then handed to the truck store
	/// controller.
	/// </summary>
	private Dictionary<int, VehicleModel.MasterVehicle> masterVehicleDict;

	/// <summary>
	/// Looked up in Start; while null, MapShieldActive, GoToEvents and BackToEvents do nothing.
	/// </summary>
	private GameObject mapScene;

	/// <summary>
	/// Holds the current step name ("PartnerDetail", "Machine", "Route", "ShippingStartCheck",
	/// "End", "Finish" or "SendTicket"), which CancelButtonTap reads.
	/// </summary>
	private string state;

	/// <summary>
	/// Set by MapMachineListSelectedEvent; the route text reads its capacity, GoToEvents("Route")
	/// sends it and GoToAnime reads its master_id, so a vehicle must be chosen before those run.
	/// </summary>
	private VehicleModel.Vehicle vehicleItem;

	/// <summary>
	/// Set by CancelButtonTap just before a BackTo method; when true, that method clears it, skips
	/// BackToEvents and restores the header instead of telling the scene to step back.
	/// </summary>
	private bool helpTicketFlag;

	/// <summary>
	/// Route count, gas and time come from the latest RouteSelect; ShippingStartCheck checks
	/// routeGas against the user's gas.
	/// </summary>
	private int routeCount;

	private int routeGas;

	private int routeTime;

	/// <summary>
	/// Set by QuestSelect; read by cargo display, the helpable partner request, CallOffer and the
	/// Finish event.
	/// </summary>
	private QuestModel.Quest quest;

	/// <summary>
	/// IDs of partners switched on in the help ticket list; kept free of duplicates by
	/// MapPartnerSelectedEvent and sent by SendTicketEvent.
	/// </summary>
	private ArrayList partnerIDList;

	private UIInteractivePanel routeInfoPanel;

	/// <summary>
	/// True while routeInfoPanel is brought in, so Dismiss and the dismiss animation run only when
	/// the panel is showing.
	/// </summary>
	private bool routeInfoFlag;

	/// <summary>
	/// Once set by VehicleAllUseingEvent it stays set; HelpTicketSelectedEvent then plays the
	/// dismiss animation on the buy button.
	/// </summary>
	private bool vehicleAlluseingFlag;

	/// <summary>
	/// False means the next SelectAllEvent selects every partner; true means it unselects them.
	/// </summary>
	private bool selectAllFlag;

	public MapShippingController()
	{
		// Created here so GetPartnerIndex and SendTicketEvent have a list to use before the help
		// ticket list is ever opened.
		partnerIDList = new ArrayList();
	}

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		// Each handler is registered by a name string that must match a public method of this
		// class; a renamed method no longer receives its event.
		EventDispatcher.addEventListener("ShieldEvent", this, "ShieldEvent");
		EventDispatcher.addEventListener("AddPartnerEvent", this, "AddPartnerEvent");
		EventDispatcher.addEventListener("QuestMapSelectEvent", this, "QuestMapSelectEvent");
		EventDispatcher.addEventListener("HelpTicketSelectedEvent", this, "HelpTicketSelectedEvent");
		EventDispatcher.addEventListener("PartnerQuestFinishSelectedEvent", this, "PartnerQuestFinishSelectedEvent");
		EventDispatcher.addEventListener("MapPartnerSelectedEvent", this, "MapPartnerSelectedEvent");
		EventDispatcher.addEventListener("MapMachineListSelectedEvent", this, "MapMachineListSelectedEvent");
		EventDispatcher.addEventListener("SendTicketEvent", this, "SendTicketEvent");
		EventDispatcher.addEventListener("MapPartnerDetailAlertEvent", this, "MapPartnerDetailAlertEvent");
		EventDispatcher.addEventListener("VehicleNothingEvent", this, "VehicleNothingEvent");
		EventDispatcher.addEventListener("VehicleAllUseingEvent", this, "VehicleAllUseingEvent");
		EventDispatcher.addEventListener("MapShippingFormatEvent", this, "MapShippingFormatEvent");
		EventDispatcher.addEventListener("TruckStoreOpenEvent", this, "TruckStoreOpenEvent");
		EventDispatcher.addEventListener("GarageUpdate", this, "GarageUpdate");
		EventDispatcher.addEventListener("TruckStoreFormatEvent", this, "TruckStoreFormatEvent");
		EventDispatcher.addEventListener("SelectAllEvent", this, "SelectAllEvent");
		// Absolute scene path; the result is null when the map scene is not loaded.
		mapScene = GameObject.Find("/TempScenes/MapScene");
		Transform routeInfoTransform = headerPanels.transform.Find("MapQuestPanel/RouteInfoPanel");
		routeInfoPanel = routeInfoTransform.GetComponent<UIInteractivePanel>();
		// Sent after every listener is registered; the ShieldEvent that follows reaches this
		// object's own handler and hides the shield.
		EventDispatcher.dispatchEvent("MapShippingReadyEvent", true);
		EventDispatcher.dispatchEvent("ShieldEvent", false);
	}

	public virtual void OnDestroy()
	{
		// Removes the same sixteen registrations made in Start, so the dispatcher keeps no
		// reference to the destroyed object.
		EventDispatcher.removeEventListener("ShieldEvent", this, "ShieldEvent");
		EventDispatcher.removeEventListener("AddPartnerEvent", this, "AddPartnerEvent");
		EventDispatcher.removeEventListener("QuestMapSelectEvent", this, "QuestMapSelectEvent");
		EventDispatcher.removeEventListener("HelpTicketSelectedEvent", this, "HelpTicketSelectedEvent");
		EventDispatcher.removeEventListener("PartnerQuestFinishSelectedEvent", this, "PartnerQuestFinishSelectedEvent");
		EventDispatcher.removeEventListener("MapPartnerSelectedEvent", this, "MapPartnerSelectedEvent");
		EventDispatcher.removeEventListener("MapMachineListSelectedEvent", this, "MapMachineListSelectedEvent");
		EventDispatcher.removeEventListener("SendTicketEvent", this, "SendTicketEvent");
		EventDispatcher.removeEventListener("MapPartnerDetailAlertEvent", this, "MapPartnerDetailAlertEvent");
		EventDispatcher.removeEventListener("VehicleNothingEvent", this, "VehicleNothingEvent");
		EventDispatcher.removeEventListener("VehicleAllUseingEvent", this, "VehicleAllUseingEvent");
		EventDispatcher.removeEventListener("MapShippingFormatEvent", this, "MapShippingFormatEvent");
		EventDispatcher.removeEventListener("TruckStoreOpenEvent", this, "TruckStoreOpenEvent");
		EventDispatcher.removeEventListener("GarageUpdate", this, "GarageUpdate");
		EventDispatcher.removeEventListener("TruckStoreFormatEvent", this, "TruckStoreFormatEvent");
		EventDispatcher.removeEventListener("SelectAllEvent", this, "SelectAllEvent");
	}

	public virtual void ShieldEvent(bool flag)
	{
		shield.gameObject.active = flag;
	}

	public virtual void AddPartnerEvent(bool flag)
	{
		CommonGUIController.AddPartner(flag);
	}

	/// <summary>
	/// Resets the partner and machine lists; GoToEvents and BackToEvents dispatch this for "End",
	/// and GoToEvents also for "SendTicket".
	/// </summary>
	public virtual void MapShippingFormatEvent(bool flag)
	{
		mapListPartnerController.ListFormat();
		mapMachineListShippingController.ListFormat();
		mapListPartnerController.ListFormat();
	}

	public virtual void MapShieldActive(bool activeFlag)
	{
		// The shield event is sent only when the map scene exists.
		if (mapScene != null)
		{
			EventDispatcher.dispatchEvent("MapShieldActiveEvent", activeFlag);
		}
	}

	/// <summary>
	/// Branches on data["type"]: "QuestSelect" starts the flow, "RouteSelect" updates the route
	/// display and "RequestGet" carries the reply to starting a shipment; any other type is
	/// ignored.
	/// </summary>
	public virtual void QuestMapSelectEvent(Hashtable data)
	{
		object typeValue = data["type"];
		if (!(typeValue is string))
		{
			typeValue = RuntimeServices.Coerce(typeValue, typeof(string));
		}
		string type = (string)typeValue;
		object value = data["value"];
		if (!(type == "QuestSelect"))
		{
			if (!(type == "RouteSelect"))
			{
				if (type == "RequestGet")
				{
					Hashtable response = value as Hashtable;
					// A reply with status "ok" plays the shipping animation; a "RequestTimeout"
					// error is dropped without an alert, and any other error shows a server error.
					if (RuntimeServices.EqualityOperator(response["status"], "ok"))
					{
						GoToAnime();
					}
					else
					{
						if (RuntimeServices.EqualityOperator(response["error"], "RequestTimeout"))
						{
							return;
						}
						mapShippingAlertController.ServerError(routeInfoFlag);
					}
				}
				return;
			}
			// A false or null value means the route was cleared, handled in the else branch.
			if (RuntimeServices.ToBool(value))
			{
				Hashtable route = value as Hashtable;
				routeCount = RuntimeServices.UnboxInt32(route["count"]);
				routeGas = RuntimeServices.UnboxInt32(route["gas"]);
				routeTime = RuntimeServices.UnboxInt32(route["time"]);
				object cargoesValue = route["cargoes"];
				if (!(cargoesValue is int[]))
				{
					cargoesValue = RuntimeServices.Coerce(cargoesValue, typeof(int[]));
				}
				int[] cargoes = (int[])cargoesValue;
				targetQuestController.SetCargoes(quest, cargoes);
				Transform routeInfo = routeInfoPanel.transform.Find("GameObject");
				Transform gasBar = routeInfo.transform.Find("GasBar");
				Transform gasUseBar = routeInfo.transform.Find("GasUseBar");
				SpriteText timeText = (SpriteText)routeInfo.transform.Find("Text/TimeText").GetComponent("SpriteText");
				SpriteText cargoText = (SpriteText)routeInfo.transform.Find("Text/CargoText").GetComponent("SpriteText");
				// Example: gas 120, maxGas 100, routeGas 30 gives cappedGas 100, gasScale 1.0 and
				// gasUseScale 0.7; with routeGas 150 the use scale is -0.5 and is clamped to 0. If
				// maxGas is 0 or less, both scales stay 0 and no division happens.
				float gas = GameModels.user.Gas();
				float maxGas = GameModels.user.MaxGas();
				float gasScale = 0f;
				float gasUseScale = 0f;
				if (!(maxGas <= 0f))
				{
					float cappedGas = gas;
					if (!(cappedGas <= maxGas))
					{
						cappedGas = maxGas;
					}
					gasScale = cappedGas / maxGas;
					gasUseScale = (cappedGas - (float)routeGas) / maxGas;
				}
				if (!(gasUseScale >= 0f))
				{
					gasUseScale = 0f;
				}
				// The full gas bar is set at once, while the remaining-gas bar tweens its x scale
				// over one second.
				gasBar.transform.localScale = new Vector3(gasScale, 1f, 1f);
				GameObject gasUseBarObject = gasUseBar.gameObject;
				Boo.Lang.Hash hash = new Boo.Lang.Hash();
				hash.Add("x", gasUseScale);
				hash.Add("time", 1);
				iTween.ScaleTo(gasUseBarObject, hash);
				timeText.Text = TimeUtil.SecondsToString((long)routeTime);
				// Shows the route's cargo count and the vehicle capacity, joined by a slash, so
				// vehicleItem must be set.
				cargoText.Text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(FormatterUtil.comma(routeCount), "/"), FormatterUtil.comma(vehicleItem.capacity));
				TutorialController.ShippingState("5");
				Debug.Log(routeInfoFlag);
				Debug.Log(cargoes.Length);
				// A route with cargo brings the panel in even when it is already shown; an empty
				// route dismisses it only when it is showing.
				if (cargoes.Length > 0)
				{
					routeInfoPanel.BringIn();
					routeInfoFlag = true;
					AnimeUtil.Play(routeOkButton, "NextButtonAnime");
				}
				else if (routeInfoFlag)
				{
					routeInfoPanel.Dismiss();
					routeInfoFlag = false;
					AnimeUtil.Play(routeOkButton, "NextButtonAnimeDismiss");
				}
			}
			else
			{
				// With no route, cargo marks on the quest are cleared.
				targetQuestController.SetCargoes(quest, null);
				if (routeInfoFlag)
				{
					AnimeUtil.Play(routeOkButton, "NextButtonAnimeDismiss");
					routeInfoPanel.Dismiss();
					routeInfoFlag = false;
				}
			}
			return;
		}
		QuestModel.ActiveQuest activeQuest;
		Dictionary<int, int> remainingCargoes;
		// The exact type is checked, so only an ActiveQuest is tested for remaining cargo; with
		// none left, an alert is shown and quest keeps its earlier value.
		if (RuntimeServices.EqualityOperator(value.GetType(), typeof(QuestModel.ActiveQuest)))
		{
			activeQuest = value as QuestModel.ActiveQuest;
			remainingCargoes = activeQuest.remaining_cargoes;
			if (RuntimeServices.EqualityOperator(remainingCargoes, null) || remainingCargoes.Count <= 0)
			{
				mapShippingAlertController.LastShippingNow();
				return;
			}
			quest = activeQuest;
		}
		else
		{
			quest = value as QuestModel.Quest;
		}
		headerPanels.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
		int helpTickets = GameModels.user.HelpTickets();
		helpTicketNoText.Text = FormatterUtil.comma(helpTickets);
		object helpTextValue = WordManager.W88[GameModels.user.Language()];
		if (!(helpTextValue is string))
		{
			helpTextValue = RuntimeServices.Coerce(helpTextValue, typeof(string));
		}
		helpTicketText.Text = (string)helpTextValue;
		// Partner quests go to the partner detail panel; other types open the machine step, and a
		// type other than NORMAL or EXPANSION keeps the window's current animation.
		if (quest.type != QuestModel.QuestType.PARTNER)
		{
			targetQuestController.SetQuest(quest);
			targetQuestController.SetCargoes(quest, null);
			switch (quest.type)
			{
			case QuestModel.QuestType.NORMAL:
				mapQuestWindow.PlayAnim("Normal", 0);
				break;
			case QuestModel.QuestType.EXPANSION:
				mapQuestWindow.PlayAnim("Expansion", 0);
				break;
			}
			headerPanels.BringIn("MapQuestPanel");
			GoToMachine();
		}
		else
		{
			mapPartnerDetailController.SetQuest(quest);
			GoToPartnerDetail();
		}
	}

	public virtual void GoToPartnerDetail()
	{
		SoundManager.SE("select");
		state = "PartnerDetail";
		panels.BringIn("MapPartnerDetailPanel");
		naviPanels.BringIn("NaviQuestPanel");
		AnimeUtil.Play(questBackButton, "BackButtonAnime");
		MapShieldActive(true);
	}

	/// <summary>
	/// ListSet is invoked by name after 0.5 seconds, so the vehicle list fills after this method
	/// returns; GoToEvents("Machine") dispatches nothing.
	/// </summary>
	public virtual void GoToMachine()
	{
		SoundManager.SE("select");
		TutorialController.ShippingState("3");
		state = "Machine";
		panels.BringIn("MapMachinePanel");
		naviPanels.BringIn("NaviMachinePanel");
		AnimeUtil.Play(machineBackButton, "BackButtonAnime");
		MapShieldActive(true);
		GoToEvents(state);
		mapMachineListShippingController.Invoke("ListSet", 0.5f);
	}

	/// <summary>
	/// Clears the machine list UI, dismisses the main panels and sends the chosen vehicle to the
	/// scene through GoToEvents("Route").
	/// </summary>
	public virtual void GoToRoute()
	{
		SoundManager.SE("select");
		TutorialController.ShippingState("4");
		mapMachineListShippingController.SendMessage("Format");
		mapMachineListShippingController.SendMessage("DismissWindow");
		mapMachineListShippingController.SendMessage("ListFormat");
		state = "Route";
		panels.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
		naviPanels.BringIn("NaviRoutePanel");
		AnimeUtil.Play(routeBackButton, "BackButtonAnime");
		GoToEvents(state);
		MapShieldActive(false);
	}

	/// <summary>
	/// Leaves state unchanged, so CancelButtonTap on the help ticket list returns to the step that
	/// opened it.
	/// </summary>
	public virtual void GoToList()
	{
		SoundManager.SE("select");
		TutorialController.OnceState("TutorialHelpTicket");
		mapMachineListShippingController.SendMessage("Format");
		mapMachineListShippingController.SendMessage("DismissWindow");
		panels.BringIn("MapPartnerListPanel");
		naviPanels.BringIn("NaviListPanel");
		AnimeUtil.Play(listBackButton, "BackButtonAnime");
		MapShieldActive(true);
	}

	/// <summary>
	/// Instantiates a copy of the animation prefab and gives it GoToEnd as the callback, together
	/// with the chosen vehicle's master_id.
	/// </summary>
	public virtual void GoToAnime()
	{
		SoundManager.SE("select");
		TutorialController.EmptyState();
		headerPanels.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
		panels.BringIn("MapAnimePanel");
		naviPanels.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
		AnimeUtil.Play(routeOkButton, "NextButtonAnimeDismiss");
		ShippingAnimationController shippingAnimation = (ShippingAnimationController)UnityEngine.Object.Instantiate(shippingAnimationController, Vector3.zero, Quaternion.identity);
		shippingAnimation.SetDelegate(new CallableAction(this.GoToEnd), vehicleItem.master_id);
	}

	/// <summary>
	/// The first time a shipping finishes, the shipping tutorial is marked finished and continued
	/// at step "6".
	/// </summary>
	public virtual void GoToEnd()
	{
		SoundManager.SE("select");
		if (!TutorialController.FinishCheck("TutorialShipping"))
		{
			TutorialController.Finish("TutorialShipping");
			TutorialController.SetContinue(true);
			TutorialController.ShippingContinueState("6");
		}
		state = "End";
		panels.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
		GoToEvents(state);
	}

	/// <summary>
	/// Reached from MapPartnerDetailAlertEvent "Finish"; GoToEvents sends the current quest with
	/// MapResultsPartnerEvent.
	/// </summary>
	public virtual void GoToFinish()
	{
		SoundManager.SE("select");
		state = "Finish";
		panels.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
		GoToEvents(state);
	}

	/// <summary>
	/// Returning from the help ticket list only clears helpTicketFlag; otherwise BackToEvents runs,
	/// which dispatches nothing for "PartnerDetail".
	/// </summary>
	public virtual void BackToPartnerDetail()
	{
		SoundManager.SE("cancel_back");
		state = "PartnerDetail";
		headerPanels.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
		panels.BringIn("MapPartnerDetailPanel", UIPanelManager.MENU_DIRECTION.Backwards);
		naviPanels.BringIn("NaviQuestPanel", UIPanelManager.MENU_DIRECTION.Backwards);
		if (helpTicketFlag)
		{
			helpTicketFlag = false;
		}
		else
		{
			BackToEvents(state);
		}
		AnimeUtil.Play(questBackButton, "BackButtonAnime");
	}

	/// <summary>
	/// Clears cargo marks and the route info panel and reloads the vehicle list after 0.5 seconds;
	/// the scene is told to drop the route only when not closing the help ticket list.
	/// </summary>
	public virtual void BackToMachine()
	{
		SoundManager.SE("cancel_back");
		MapShieldActive(true);
		targetQuestController.SetCargoes(quest, null);
		state = "Machine";
		panels.BringIn("MapMachinePanel", UIPanelManager.MENU_DIRECTION.Backwards);
		naviPanels.BringIn("NaviMachinePanel", UIPanelManager.MENU_DIRECTION.Backwards);
		if (helpTicketFlag)
		{
			headerPanels.BringIn("MapQuestPanel");
			helpTicketFlag = false;
		}
		else
		{
			AnimeUtil.Play(routeOkButton, "NextButtonAnimeDismiss");
			BackToEvents(state);
		}
		AnimeUtil.Play(machineBackButton, "BackButtonAnime");
		if (routeInfoFlag)
		{
			routeInfoPanel.Dismiss();
			routeInfoFlag = false;
		}
		mapMachineListShippingController.Invoke("ListSet", 0.5f);
	}

	/// <summary>
	/// When closing the help ticket list, the header comes back and the OK button animation replays
	/// if route info is still shown.
	/// </summary>
	public virtual void BackToRoute()
	{
		SoundManager.SE("cancel_back");
		state = "Route";
		panels.Dismiss(UIPanelManager.MENU_DIRECTION.Backwards);
		naviPanels.BringIn("NaviRoutePanel", UIPanelManager.MENU_DIRECTION.Backwards);
		if (helpTicketFlag)
		{
			headerPanels.BringIn("MapQuestPanel");
			helpTicketFlag = false;
			if (routeInfoFlag)
			{
				AnimeUtil.Play(routeOkButton, "NextButtonAnime");
			}
		}
		else
		{
			BackToEvents(state);
		}
		AnimeUtil.Play(routeBackButton, "BackButtonAnime");
		MapShieldActive(false);
	}

	/// <summary>
	/// Dismisses both panel sets, and BackToEvents("End") resets the lists and returns the map to
	/// its top.
	/// </summary>
	public virtual void BackToTop()
	{
		SoundManager.SE("cancel_back");
		state = "End";
		panels.Dismiss(UIPanelManager.MENU_DIRECTION.Backwards);
		naviPanels.Dismiss(UIPanelManager.MENU_DIRECTION.Backwards);
		BackToEvents(state);
	}

	/// <summary>
	/// Forwards a step to the map scene; "Machine" and any unlisted state dispatch nothing, and
	/// "End" and "SendTicket" send the same pair of events.
	/// </summary>
	public virtual void GoToEvents(string state)
	{
		if (!(mapScene != null))
		{
			return;
		}
		Hashtable hashtable = new Hashtable();
		switch (state)
		{
		case "Machine":
			break;
		case "Route":
		{
			hashtable = new Boo.Lang.Hash();
			hashtable.Add("type", "VehicleSelect");
			hashtable.Add("value", vehicleItem);
			EventDispatcher.dispatchEvent("QuestGUISelectEvent", hashtable);
			break;
		}
		case "ShippingStartCheck":
		{
			// Sends RouteSelect with true to the scene after ShippingStartCheck has passed the gas
			// check.
			hashtable = new Boo.Lang.Hash();
			hashtable.Add("type", "RouteSelect");
			hashtable.Add("value", true);
			EventDispatcher.dispatchEvent("QuestGUISelectEvent", hashtable);
			break;
		}
		case "End":
			EventDispatcher.dispatchEvent("MapShippingFormatEvent", true);
			EventDispatcher.dispatchEvent("MapTopEvent", "SHIPPING");
			break;
		case "Finish":
			EventDispatcher.dispatchEvent("MapResultsPartnerEvent", quest);
			break;
		case "SendTicket":
			EventDispatcher.dispatchEvent("MapShippingFormatEvent", true);
			EventDispatcher.dispatchEvent("MapTopEvent", "SHIPPING");
			break;
		}
	}

	/// <summary>
	/// "Machine" and "Route" both send RouteSelect with false to clear the route in the scene;
	/// "End" resets and returns to the top, and other states dispatch nothing.
	/// </summary>
	public virtual void BackToEvents(string state)
	{
		if (!(mapScene != null))
		{
			return;
		}
		Hashtable hashtable = new Hashtable();
		if (!(state == "Machine"))
		{
			if (!(state == "Route"))
			{
				if (state == "End")
				{
					EventDispatcher.dispatchEvent("MapShippingFormatEvent", true);
					EventDispatcher.dispatchEvent("MapTopEvent", "SHIPPING");
				}
			}
			else
			{
				hashtable = new Boo.Lang.Hash();
				hashtable.Add("type", "RouteSelect");
				hashtable.Add("value", false);
				EventDispatcher.dispatchEvent("QuestGUISelectEvent", hashtable);
			}
		}
		else
		{
			hashtable = new Boo.Lang.Hash();
			hashtable.Add("type", "RouteSelect");
			hashtable.Add("value", false);
			EventDispatcher.dispatchEvent("QuestGUISelectEvent", hashtable);
		}
	}

	/// <summary>
	/// With no help tickets, a partner error is shown. Otherwise the selection list is reset,
	/// helpable partners for the quest are requested, and the callback sorts and lists them or
	/// shows the empty marker. GoToList runs right after the request call, not inside the callback.
	/// </summary>
	public virtual void HelpTicketSelectedEvent(bool flag)
	{
		SoundManager.SE("select");
		int helpTickets = GameModels.user.HelpTickets();
		if (helpTickets <= 0)
		{
			mapShippingAlertController.PartnerError();
		}
		else
		{
			mapMachineListShippingController.SendMessage("ListFormat");
			headerPanels.BringIn("HelpTicketPanel");
			// A new list discards partners selected the last time the list was opened.
			partnerIDList = new ArrayList();
			mapListPartnerController.emptyListObject.gameObject.SetActiveRecursively(false);
			List<PartnerModel.HelpablePartner> partnerList = new List<PartnerModel.HelpablePartner>();
			GameModels.partner.CallAllListByQuest(quest.id, 0, 1, partnerList, new CallableAction<int, List<PartnerModel.HelpablePartner>>(delegate(int count, List<PartnerModel.HelpablePartner> partners)
			{
				if (count > 0)
				{
					// CheckOnline gets a copy of the partners as a List of Partner, while the sort
					// and ListSet use the original list.
					MapGlobalController.CheckOnline(new List<PartnerModel.Partner>(partners));
					partners.Sort(MapGlobalController.alphabetical);
					mapListPartnerController.StartCoroutine_Auto(mapListPartnerController.ListSet(quest, partners));
				}
				else
				{
					mapListPartnerController.emptyListObject.gameObject.SetActiveRecursively(true);
				}
			}));
			GoToList();
		}
		if (vehicleAlluseingFlag)
		{
			AnimeUtil.Play(machineBuyButton, "NextButtonAnimeDismiss");
		}
	}

	public virtual void PartnerQuestFinishSelectedEvent(QuestModel.Quest quest)
	{
		SoundManager.SE("select");
		mapPartnerDetailAlertController.Finish(quest);
	}

	/// <summary>
	/// Keeps partnerIDList free of duplicates: "On" adds an ID only when absent and "Off" removes
	/// it only when present. Example: "On" twice for the same ID leaves one entry, and any other
	/// stateName changes nothing.
	/// </summary>
	public virtual void MapPartnerSelectedEvent(Hashtable data)
	{
		object partnerValue = data["partner"];
		if (!(partnerValue is PartnerModel.Partner))
		{
			partnerValue = RuntimeServices.Coerce(partnerValue, typeof(PartnerModel.Partner));
		}
		PartnerModel.Partner partner = (PartnerModel.Partner)partnerValue;
		object stateNameValue = data["stateName"];
		if (!(stateNameValue is string))
		{
			stateNameValue = RuntimeServices.Coerce(stateNameValue, typeof(string));
		}
		string stateName = (string)stateNameValue;
		string id = partner.id;
		int partnerIndex = GetPartnerIndex(id);
		if (partnerIndex == -1)
		{
			if (stateName == "On")
			{
				partnerIDList.Add(id);
			}
		}
		else if (stateName == "Off")
		{
			partnerIDList.Remove(id);
		}
	}

	/// <summary>
	/// Linear scan using runtime equality; returns the first matching index, or -1 when absent or
	/// when the list is empty.
	/// </summary>
	public virtual int GetPartnerIndex(object checkid)
	{
		int index = 0;
		while (true)
		{
			if (index < partnerIDList.Count)
			{
				if (RuntimeServices.EqualityOperator(partnerIDList[index], checkid))
				{
					return index;
				}
				index = checked(index + 1);
				continue;
			}
			return -1;
		}
	}

	public virtual void MapMachineListSelectedEvent(VehicleModel.Vehicle vehicle)
	{
		vehicleItem = vehicle;
		GoToRoute();
	}

	/// <summary>
	/// The flag is set before branching, so the BackTo method knows the help ticket list is
	/// closing; in any other state no back method runs and the flag stays set until one does.
	/// </summary>
	public virtual void CancelButtonTap()
	{
		helpTicketFlag = true;
		if (!(state == "PartnerDetail"))
		{
			if (!(state == "Machine"))
			{
				if (state == "Route")
				{
					BackToRoute();
				}
			}
			else
			{
				BackToMachine();
			}
		}
		else
		{
			BackToPartnerDetail();
		}
	}

	public virtual void SendTicketEvent(bool flag)
	{
		// With no partner selected, nothing is sent and no sound plays.
		if (partnerIDList.Count == 0)
		{
			return;
		}
		SoundManager.SE("decide");
		// On reply, the ticket count is read from data["help_tickets"], both panel sets close and
		// GoToEvents("SendTicket") returns the map to its top.
		GameModels.relay.CallOffer(quest.id, partnerIDList, new HashtableCallable(delegate(Hashtable data)
		{
			state = "SendTicket";
			int helpTickets = RuntimeServices.UnboxInt32(data["help_tickets"]);
			helpTicketNoText.Text = FormatterUtil.comma(helpTickets);
			panels.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
			naviPanels.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
			GoToEvents(state);
		}));
	}

	/// <summary>
	/// Toggles between selecting and unselecting every item; each item's controller is found on a
	/// child object named MapListPartnerItemController.
	/// </summary>
	public virtual void SelectAllEvent(bool flag)
	{
		LogUtil.LogA("Event", "Select All");
		for (int i = 0; i < mapListPartnerController.list.Count; i = checked(i + 1))
		{
			UIListItemContainer listItem = (UIListItemContainer)mapListPartnerController.list.GetItem(i);
			MapListPartnerItemController mapListPartnerItemController = (MapListPartnerItemController)listItem.transform.Find("MapListPartnerItemController").GetComponent("MapListPartnerItemController");
			if (!selectAllFlag)
			{
				mapListPartnerItemController.Select();
			}
			else
			{
				mapListPartnerItemController.UnSelect();
			}
		}
		if (!selectAllFlag)
		{
			selectAllFlag = true;
		}
		else
		{
			selectAllFlag = false;
		}
	}

	public virtual void MapPartnerDetailAlertEvent(string type)
	{
		if (type == "Finish")
		{
			GoToFinish();
		}
	}

	/// <summary>
	/// The shield goes on first; the scene is told to start only when the user has the gas that the
	/// last RouteSelect reported, otherwise a gas error is shown.
	/// </summary>
	public virtual void ShippingStartCheck()
	{
		SoundManager.SE("decide");
		MapShieldActive(true);
		if (GameModels.user.CheckGas(routeGas))
		{
			state = "ShippingStartCheck";
			GoToEvents(state);
		}
		else
		{
			mapShippingAlertController.GasError();
		}
	}

	public virtual void VehicleNothingEvent(bool flag)
	{
		mapMachineAlertController.VehicleError();
	}

	public virtual void VehicleAllUseingEvent(bool flag)
	{
		vehicleAlluseingFlag = true;
		AnimeUtil.Play(machineBuyButton, "NextButtonAnime");
	}

	public virtual void TruckStoreOpenEvent(bool flag)
	{
		BuyTruckButtonTap();
	}

	/// <summary>
	/// Adds the store through the clone before TruckStore looks it up by name, and shows the
	/// gas/cash switch that TruckStoreFormatEvent hides again.
	/// </summary>
	public virtual void BuyTruckButtonTap()
	{
		truckStoreClone.Add();
		TruckStore();
		CommonGUIController.GasCashSwitch(true);
	}

	public virtual void TruckStore()
	{
		// GameObject.Find needs an active object with this name, so this relies on
		// truckStoreClone.Add having run.
		GameObject truckStoreObject = GameObject.Find("TruckStoreController");
		TruckStoreController truckStoreController = truckStoreObject.GetComponent<TruckStoreController>();
		GameModels.vehicle.CallList(new CallableAction<Dictionary<int, VehicleModel.MasterVehicle>>((Dictionary<int, VehicleModel.MasterVehicle> data) =>
		{
			masterVehicleDict = data;
			truckStoreController.masterVehicleDict = masterVehicleDict;
			truckStoreController.StartCoroutine_Auto(truckStoreController.Slide());
		}));
	}

	public virtual void TruckStoreFormatEvent(bool flag)
	{
		CommonGUIController.GasCashSwitch(false);
	}

	/// <summary>
	/// Reloads the vehicle list at once, with no delay, and hides the gas/cash switch.
	/// </summary>
	public virtual void GarageUpdate(object vehicle)
	{
		mapMachineListShippingController.ListFormat();
		mapMachineListShippingController.Invoke("ListSet", 0f);
		CommonGUIController.GasCashSwitch(false);
	}

	public virtual void Main()
	{
	}
}
