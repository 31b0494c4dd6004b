using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class CashItemController : MonoBehaviour
{
	private UIListItemContainer item;

	private PackedSprite icon;

	private SpriteText titleText;

	private CashListModel itemData;

	/// <summary>
	/// The row container is taken from the parent. Data already assigned is reapplied when a pooled
	/// row is enabled again.
	/// </summary>
	public virtual void OnEnable()
	{
		GameObject gameObject = transform.parent.gameObject;
		item = (UIListItemContainer)gameObject.GetComponent("UIListItemContainer");
		if (!RuntimeServices.EqualityOperator(itemData, null))
		{
			ItemSet(itemData);
		}
	}

	/// <summary>
	/// Requires item to be set, so OnEnable must have run first. Icon and title children are looked
	/// up on every call.
	/// </summary>
	public virtual void ItemSet(CashListModel itemData)
	{
		this.itemData = itemData;
		int iconIndex = itemData.iconIndex;
		int cash = itemData.cash;
		icon = item.transform.Find("Icon").GetComponent("PackedSprite") as PackedSprite;
		titleText = item.transform.Find("TitleText").GetComponent("SpriteText") as SpriteText;
		icon.PlayAnim("SwitchAnim", itemData.iconIndex);
		titleText.Text = "Charge " + FormatterUtil.comma(itemData.cash) + " Cash";
	}

	/// <summary>
	/// Only iconIndex values 0, 1 and 2 map to a product. Any other index plays the sound and buys
	/// nothing.
	/// </summary>
	public virtual void SelectButtonTap()
	{
		SoundManager.SE("select");
		int iconIndex = itemData.iconIndex;
		if (iconIndex == 0)
		{
			PurchaseManager.buy(PurchaseManager.PRODUCT_CASH10);
		}
		else if (iconIndex == 1)
		{
			PurchaseManager.buy(PurchaseManager.PRODUCT_CASH40);
		}
		else if (iconIndex == 2)
		{
			PurchaseManager.buy(PurchaseManager.PRODUCT_CASH90);
		}
	}

	public virtual void Main()
	{
	}
}

[Serializable]
public class GasItemController : MonoBehaviour
{
	private UIListItemContainer item;

	private PackedSprite icon;

	private SpriteText titleText;

	private SpriteText cashText;

	private Hashtable itemData;

	/// <summary>
	/// Same re-enable pattern as the cash row. itemData persists across disables.
	/// </summary>
	public virtual void OnEnable()
	{
		GameObject gameObject = transform.parent.gameObject;
		item = (UIListItemContainer)gameObject.GetComponent("UIListItemContainer");
		if (!RuntimeServices.EqualityOperator(itemData, null))
		{
			ItemSet(itemData);
		}
	}

	/// <summary>
	/// The hashtable must hold int values under "iconIndex", "gas" and "cash"; unboxing fails
	/// otherwise.
	/// </summary>
	public virtual void ItemSet(Hashtable itemData)
	{
		this.itemData = itemData;
		int iconIndex = RuntimeServices.UnboxInt32(itemData["iconIndex"]);
		int gas = RuntimeServices.UnboxInt32(itemData["gas"]);
		int cash = RuntimeServices.UnboxInt32(itemData["cash"]);
		icon = item.transform.Find("Icon").GetComponent("PackedSprite") as PackedSprite;
		titleText = item.transform.Find("TitleText").GetComponent("SpriteText") as SpriteText;
		cashText = item.transform.Find("CashText").GetComponent("SpriteText") as SpriteText;
		icon.PlayAnim("SwitchAnim", iconIndex);
		titleText.Text = "Charge " + FormatterUtil.comma(gas) + " gas";
		cashText.Text = FormatterUtil.comma(cash);
	}

	public virtual void SelectButtonTap()
	{
		SoundManager.SE("select");
		// The whole row hashtable is sent as the event payload, not a copy.
		EventDispatcher.dispatchEvent<Hashtable>("GasItemSelectedEvent", itemData);
	}

	public virtual void Main()
	{
	}
}

[Serializable]
public class MonthUtil
{
	/// <summary>
	/// Only the exact strings "1" to "12" match. Forms such as "01" or " 1" return an empty string.
	/// </summary>
	public static string ConvertName(string month)
	{
		string empty = string.Empty;
		switch (month)
		{
		case "1":
			return "Jan";
		case "2":
			return "Feb";
		case "3":
			return "Mar";
		case "4":
			return "Apr";
		case "5":
			return "May";
		case "6":
			return "Jun";
		case "7":
			return "Jul";
		case "8":
			return "Aug";
		case "9":
			return "Sep";
		case "10":
			return "Oct";
		case "11":
			return "Nov";
		case "12":
			return "Dec";
		default:
			return empty;
		}
	}

	public virtual void Main()
	{
	}
}

[Serializable]
public class InfoController : MonoBehaviour
{
	public UIInteractivePanel panel;

	public PackedSprite icon;

	public SpriteText infoText;

	private float WAIT_FOR_SECONDS = 2f;

	private float CHECK_INTERVAL = 10f;

	private float count_interval;

	private bool onFlag;

	private static InfoController instance;

	public static InfoController GetInstance()
	{
		return instance;
	}

	/// <summary>
	/// The first instance becomes the static instance. Any later copy stays alive but is never
	/// reached through InfoController.InfoUpdate or GetInstance.
	/// </summary>
	public virtual void Awake()
	{
		if (instance != null)
		{
			return;
		}
		instance = this;
		count_interval = CHECK_INTERVAL;
	}

	/// <summary>
	/// Polls UIUpdateManager.Info every CHECK_INTERVAL seconds (10) of frame time, but only while
	/// no banner is showing. The countdown pauses while onFlag is set.
	/// </summary>
	public virtual void Update()
	{
		if (onFlag)
		{
			return;
		}
		if (!(count_interval <= 0f))
		{
			count_interval -= Time.deltaTime;
			return;
		}
		UIUpdateManager.Info();
		count_interval = CHECK_INTERVAL;
	}

	public virtual void Format()
	{
		infoText.Text = string.Empty;
	}

	/// <summary>
	/// onFlag blocks both the polling in Update and new InfoUpdate calls until Off().
	/// </summary>
	public virtual void On()
	{
		onFlag = true;
		panel.BringIn();
	}

	/// <summary>
	/// The text is cleared after Dismiss so the next banner starts blank.
	/// </summary>
	public virtual void Off()
	{
		onFlag = false;
		panel.Dismiss();
		Format();
	}

	public static void InfoUpdate(List<UpdateModel.BaseUpdate> log)
	{
		// A new log is ignored while a banner is showing (onFlag) or when there is no instance. An
		// empty or null log is ignored too.
		if (!(instance == null) && !instance.onFlag && !RuntimeServices.EqualityOperator(log, null) && log.Count > 0)
		{
			instance.StartCoroutine(instance.Info(log));
		}
	}

	/// <summary>
	/// Shows log[0] and, after WAIT_FOR_SECONDS, runs again on the same list. This method never
	/// removes entries itself, so NextInfo stops only once log.Count reaches 0.
	/// </summary>
	public virtual IEnumerator Info(List<UpdateModel.BaseUpdate> log)
	{
		// During a wipe the sequence is abandoned, and any banner on screen is hidden.
		if (WipeController.GetWipeingFlag())
		{
			if (onFlag)
			{
				Off();
			}
			yield break;
		}
		UpdateModel.BaseUpdate update = log[0];
		UpdateModel.Type type = update.type;
		Hashtable raw = update.raw;
		// A type not listed here changes neither the icon nor the text, and does not call On().
		// The wait and the next step still run.
		switch (type)
		{
		case UpdateModel.Type.ARRIVE:
			icon.PlayAnim("State", 3);
			// The text is looked up by the user's language index in the word table.
			infoText.Text = (string)WordManager.W74[GameModels.user.Language()];
			On();
			break;
		case UpdateModel.Type.CHEER:
		{
			Hashtable user = (Hashtable)raw["user"];
			icon.PlayAnim("State", 2);
			infoText.Text = WordManager.W75[GameModels.user.Language()] + " from " + user["name"];
			On();
			break;
		}
		case UpdateModel.Type.CASH_ABOUT_TO_EXPIRE:
			icon.PlayAnim("State", 0);
			infoText.Text = (string)WordManager.W78[GameModels.user.Language()];
			On();
			break;
		case UpdateModel.Type.GIFT_REFUNDED:
			icon.PlayAnim("State", 0);
			infoText.Text = WordManager.W99[GameModels.user.Language()] + string.Empty + raw["refunded_coin"];
			On();
			break;
		case UpdateModel.Type.TITLE:
		{
			icon.PlayAnim("State", 1);
			// raw["title"] is the index into the master title list. A missing entry makes title
			// null.
			TitleModel.Title title = GameModels.master.titles[RuntimeServices.UnboxInt32(raw["title"])] as TitleModel.Title;
			infoText.Text = "Get " + title.name;
			On();
			break;
		}
		}
		// Runs for every entry shown, including types not handled above.
		UIUpdateManager.InfoDel();
		yield return new WaitForSeconds(WAIT_FOR_SECONDS);
		NextInfo(log);
	}

	public virtual void NextInfo(List<UpdateModel.BaseUpdate> log)
	{
		if (log.Count > 0)
		{
			StartCoroutine(Info(log));
		}
		else
		{
			Off();
		}
	}

	public virtual void Main()
	{
	}
}

[Serializable]
public class InfoHUD : MonoBehaviour
{
	public virtual void Main()
	{
	}
}

[Serializable]
public class MapDecoController : MonoBehaviour
{
	public UIPanelManager panels;

	public UIPanelManager naviPanels;

	public MapDecoInfoController mapDecoInfoController;

	public MapDecoListController mapDecoListController;

	public Transform empty;

	public GameObject naviBackButton;

	public GameObject naviDecoButton;

	private bool openFlag;

	/// <summary>
	/// Listeners are registered before MapDeco dispatches DecorationMapEvent, so this controller's
	/// own DecorationMapEvent handler receives the ButtonEnable message.
	/// </summary>
	public virtual void Start()
	{
		EventDispatcher.addEventListener("DecorationMapEvent", this, "DecorationMapEvent");
		EventDispatcher.addEventListener("DecoListSelectedEvent", this, "DecoListSelectedEvent");
		EventDispatcher.addEventListener("MapDecoFormatEvent", this, "MapDecoFormatEvent");
		MapDeco();
	}

	/// <summary>
	/// Removes the same three listeners added in Start.
	/// </summary>
	public virtual void OnDestroy()
	{
		EventDispatcher.removeEventListener("DecorationMapEvent", this, "DecorationMapEvent");
		EventDispatcher.removeEventListener("DecoListSelectedEvent", this, "DecoListSelectedEvent");
		EventDispatcher.removeEventListener("MapDecoFormatEvent", this, "MapDecoFormatEvent");
	}

	public virtual void MapDecoFormatEvent(bool flag)
	{
		mapDecoListController.ListFormat();
	}

	public virtual void MapDeco()
	{
		TutorialController.DecoState("13");
		empty.gameObject.active = false;
		mapDecoInfoController.On();
		EventDispatcher.dispatchEvent<Hashtable>("DecorationGUIEvent", new Hashtable { 
		{
			"type",
			"Start"
		}, 
		{
			"value",
			0
		} });
		EventDispatcher.dispatchEvent<Hashtable>("DecorationMapEvent", new Hashtable { 
		{
			"type",
			"ButtonEnable"
		}, 
		{
			"value",
			true
		} });
		EventDispatcher.dispatchEvent<bool>("QuestShowEvent", false);
	}

	public virtual IEnumerator SetDecorationList()
	{
		Slide();
		// The inventory request goes out only after the slide has had 0.3 seconds to play. The
		// list is filled later, in InventoryLoaded, when the callback fires.
		yield return new WaitForSeconds(0.3f);
		GameModels.decoration.CallInventory(new InventoryCallback(this));
	}

	/// <summary>
	/// Groups decorations by decoration_id, keeping input order within each group. For example, ids
	/// [5, 7, 5] give {5: two items, 7: one item}. An empty input gives an empty dictionary.
	/// </summary>
	public virtual Dictionary<int, List<DecorationModel.Decoration>> DecorationSameIdDict(List<DecorationModel.Decoration> data)
	{
		Dictionary<int, List<DecorationModel.Decoration>> dictionary = new Dictionary<int, List<DecorationModel.Decoration>>();
		if (data.Count > 0)
		{
			for (int i = 0; i < data.Count; i++)
			{
				DecorationModel.Decoration decoration = data[i];
				List<DecorationModel.Decoration> list = new List<DecorationModel.Decoration>();
				if (dictionary.ContainsKey(decoration.decoration_id) && dictionary[decoration.decoration_id] != null)
				{
					list = dictionary[decoration.decoration_id];
					list.Add(decoration);
				}
				else
				{
					list.Add(decoration);
					dictionary.Add(decoration.decoration_id, list);
				}
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Only the "ButtonEnable" type is handled. Its value decides whether the nav buttons animate
	/// in or out.
	/// </summary>
	public virtual void DecorationMapEvent(Hashtable data)
	{
		object obj = data["type"];
		string text = (string)RuntimeServices.Coerce(obj, typeof(string));
		object item = data["value"];
		string text2 = text;
		if (!(text2 == "ButtonEnable"))
		{
			return;
		}
		if (RuntimeServices.ToBool(item))
		{
			AnimeUtil.Play(naviBackButton, "BackButtonAnime");
			AnimeUtil.Play(naviDecoButton, "NextButtonAnime");
		}
		else
		{
			AnimeUtil.Play(naviBackButton, "BackButtonAnimeDismiss");
			AnimeUtil.Play(naviDecoButton, "NextButtonAnimeDismiss");
		}
	}

	public virtual void DecoListSelectedEvent(DecorationModel.Decoration data)
	{
		CloseButtonTap();
	}

	/// <summary>
	/// The format event goes out before Save, so the list is cleared first.
	/// </summary>
	public virtual void BackButtonTap()
	{
		SoundManager.SE("cancel_back");
		TutorialController.DecoState("17");
		EventDispatcher.dispatchEvent<bool>("MapDecoFormatEvent", true);
		Hashtable item = new Hashtable { 
		{
			"type",
			"Save"
		}, 
		{
			"value",
			0
		} };
		Hashtable data = item;
		EventDispatcher.dispatchEvent<Hashtable>("DecorationGUIEvent", data);
		EventDispatcher.dispatchEvent<string>("MapTopEvent", "DECO");
	}

	public virtual void DecorateButtonTap()
	{
		SoundManager.SE("popup_list");
		StartCoroutine(SetDecorationList());
		// The info panel is dismissed right after the list coroutine starts, while the list panel
		// only slides in after SetDecorationList's 0.3 second wait.
		mapDecoInfoController.Off();
	}

	public virtual void CloseButtonTap()
	{
		SoundManager.SE("popup_list");
		mapDecoListController.ListFormat();
		Slide();
		mapDecoInfoController.On();
	}

	/// <summary>
	/// Toggles between showing and hiding DecoPanel, so every call must be paired. Calling it twice
	/// in a row returns the panel to the state it started in.
	/// </summary>
	public virtual void Slide()
	{
		if (openFlag)
		{
			panels.Dismiss();
			openFlag = false;
		}
		else
		{
			TutorialController.DecoState("14");
			panels.BringIn("DecoPanel");
			openFlag = true;
		}
	}

	public virtual void Main()
	{
	}

	/// <summary>
	/// Rebuilds the list only when decorations are owned. With an empty inventory the "empty"
	/// marker is shown and the list is cleared instead.
	/// </summary>
	internal void InventoryLoaded(List<DecorationModel.Decoration> data)
	{
		Dictionary<int, List<DecorationModel.Decoration>> dictionary = DecorationSameIdDict(data);
		if (data.Count > 0)
		{
			empty.gameObject.active = false;
			mapDecoListController.SendMessage("ListSet", dictionary);
		}
		else
		{
			empty.gameObject.active = true;
			mapDecoListController.SendMessage("ListFormat");
		}
	}

	private sealed class InventoryCallback : Boo.Lang.ICallable
	{
		private readonly MapDecoController owner;

		public InventoryCallback(MapDecoController owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// args[0] must be the inventory list, since it is cast without a check.
		/// </summary>
		public object Call(object[] args)
		{
			owner.InventoryLoaded((List<DecorationModel.Decoration>)args[0]);
			return null;
		}
	}
}

[Serializable]
public class MapDecoInfoController : MonoBehaviour
{
	public UIInteractivePanel panel;

	public virtual void On()
	{
		panel.BringIn();
	}

	public virtual void Off()
	{
		panel.Dismiss();
	}

	public virtual void Main()
	{
	}
}

[Serializable]
public class MapDecoItemController : MonoBehaviour
{
	private UIListItemContainer item;

	private Transform img;

	private SpriteText decoNameText;

	private SpriteText decoCountText;

	private PackedSprite size;

	private List<DecorationModel.Decoration> itemData;

	public virtual void OnEnable()
	{
		GameObject gameObject = transform.parent.gameObject;
		item = (UIListItemContainer)gameObject.GetComponent("UIListItemContainer");
		if (!RuntimeServices.EqualityOperator(itemData, null))
		{
			ItemSet(itemData);
		}
	}

	/// <summary>
	/// list must be non-empty: the first decoration supplies the image, name and size, and the
	/// count is the group size.
	/// </summary>
	public virtual void ItemSet(List<DecorationModel.Decoration> list)
	{
		itemData = list;
		DecorationModel.Decoration dec = list[0];
		int count = list.Count;
		img = item.transform.Find("Img") as Transform;
		decoNameText = (item.transform.Find("DecoNameText").GetComponent<SpriteText>() as SpriteText);
		decoCountText = (item.transform.Find("DecoCountText").GetComponent<SpriteText>() as SpriteText);
		size = (item.transform.Find("Size").GetComponent<PackedSprite>() as PackedSprite);
		// Old images are removed before the new one is added. Destroy takes effect at the end of
		// the frame, so the old child still exists during this call.
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(img.transform);
		while (enumerator.MoveNext())
		{
			Transform transform = (Transform)enumerator.Current;
			UnityEngine.Object.Destroy(transform.gameObject);
			UnityRuntimeServices.Update(enumerator, transform);
		}
		GameObject gameObject = GameObjectUtil.InstantiateSpriteFromPath("Images/Decorations/" + dec.decoration_id, new Vector3(0f, 0f, 0f), img.transform, "GUI");
		gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		decoNameText.Text = dec.name;
		decoCountText.Text = FormatterUtil.comma(count);
		bool flag = true;
		// A width of 1 shows size state 0 and a width of 2 shows state 1. Any other width leaves
		// the previous state unchanged.
		if (flag == (dec.width == 1))
		{
			size.PlayAnim("State", 0);
		}
		else if (flag == (dec.width == 2))
		{
			size.PlayAnim("State", 1);
		}
	}

	public virtual void SelectButtonTap()
	{
		SoundManager.SE("select");
		TutorialController.DecoState("15");
		// The first decoration of the group stands in for the whole group in both events.
		DecorationModel.Decoration arg = itemData[0];
		EventDispatcher.dispatchEvent<DecorationModel.Decoration>("DecoListSelectedEvent", arg);
		Hashtable item = new Hashtable { 
		{
			"type",
			"NewDeco"
		}, 
		{
			"value",
			arg
		} };
		Hashtable data = item;
		EventDispatcher.dispatchEvent<Hashtable>("DecorationGUIEvent", data);
	}

	public virtual void Main()
	{
	}
}

[Serializable]
public class MapDecoListController : BaseList
{
	private UIListItemContainer item;

	private MapDecoItemController mapDecoItemController;

	/// <summary>
	/// Input is locked while rows are created. Each dictionary key yields one row.
	/// </summary>
	public virtual void ListSet(Dictionary<int, List<DecorationModel.Decoration>> data)
	{
		base.ListSet();
		UIManager.instance.LockInput();
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(data.Keys);
		while (enumerator.MoveNext())
		{
			int num = RuntimeServices.UnboxInt32(enumerator.Current);
			List<DecorationModel.Decoration> itemData = data[num];
			UnityRuntimeServices.Update(enumerator, num);
			item = (UIListItemContainer)list.CreateItem(listItem);
			mapDecoItemController = (MapDecoItemController)item.transform.Find("MapDecoItemController").GetComponent("MapDecoItemController");
			mapDecoItemController.ItemSet(itemData);
		}
		UIManager.instance.UnlockInput();
	}

	public virtual void Main()
	{
	}
}

[Serializable]
public class MapInfoCargoItemController : MonoBehaviour
{
	private Transform cargoCard;

	private Transform image;

	private CargoModel.Cargo itemData;

	public virtual void OnEnable()
	{
		if (!RuntimeServices.EqualityOperator(itemData, null))
		{
			ItemSet(itemData);
		}
	}

	/// <summary>
	/// The card is the parent transform, and its "Image" child is emptied before the cargo sprite
	/// is placed.
	/// </summary>
	public virtual void ItemSet(CargoModel.Cargo cargo)
	{
		itemData = cargo;
		cargoCard = transform.parent.transform;
		image = cargoCard.transform.Find("Image") as Transform;
		int id = cargo.id;
		string name = cargo.name;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(image.transform);
		while (enumerator.MoveNext())
		{
			Transform transform = (Transform)enumerator.Current;
			UnityEngine.Object.Destroy(transform.gameObject);
			UnityRuntimeServices.Update(enumerator, transform);
		}
		// Sprites load from "Images/Cargoes/" plus the cargo id. For example, id 12 loads
		// "Images/Cargoes/12".
		GameObject gameObject = GameObjectUtil.InstantiateSpriteFromPath("Images/Cargoes/" + id, new Vector3(0f, 0f, 0f), image.transform, "GUI");
		gameObject.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
	}

	public virtual void SelectButtonTap()
	{
		SoundManager.SE("select");
	}

	public virtual void Main()
	{
	}
}
