/*
 * Runs the map's decoration mode. Start subscribes to three dispatcher events and enters the mode
 * through MapDeco, which shows the info panel and broadcasts the start, button-enable and
 * quest-hide events. Decorate slides the list panel in, waits, then asks the decoration model for
 * the inventory. InventoryCallback passes the reply to InventoryLoaded, which groups it by
 * decoration_id for the list controller. Closing or selecting slides the panel back and shows the
 * info panel again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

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

	/// <summary>
	/// True while DecoPanel is brought in; only Slide writes it, so each Slide call flips between
	/// showing and dismissing the panel.
	/// </summary>
	private bool openFlag;

	public virtual void Start()
	{
		// Handlers are looked up by the method names given here, so these must match the event
		// names; OnDestroy removes the same three.
		EventDispatcher.addEventListener("DecorationMapEvent", this, "DecorationMapEvent");
		EventDispatcher.addEventListener("DecoListSelectedEvent", this, "DecoListSelectedEvent");
		EventDispatcher.addEventListener("MapDecoFormatEvent", this, "MapDecoFormatEvent");
		MapDeco();
	}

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
		// Slide starts first, so the panel moves in during the 0.3 s wait; the inventory arrives
		// later through InventoryCallback.
		yield return new WaitForSeconds(0.3f);
		GameModels.decoration.CallInventory(new InventoryCallback(this));
	}

	/// <summary>
	/// Groups decorations by decoration_id and keeps input order inside each group: ids 5, 7, 5
	/// give {5: [first, third], 7: [second]}. An empty list gives an empty dictionary.
	/// </summary>
	public virtual Dictionary<int, List<DecorationModel.Decoration>> DecorationSameIdDict(List<DecorationModel.Decoration> data)
	{
		Dictionary<int, List<DecorationModel.Decoration>> groups = new Dictionary<int, List<DecorationModel.Decoration>>();
		if (data.Count > 0)
		{
			for (int i = 0; i < data.Count; i++)
			{
				DecorationModel.Decoration decoration = data[i];
				List<DecorationModel.Decoration> group = new List<DecorationModel.Decoration>();
				if (groups.ContainsKey(decoration.decoration_id) && groups[decoration.decoration_id] != null)
				{
					group = groups[decoration.decoration_id];
					group.Add(decoration);
				}
				else
				{
					group.Add(decoration);
					groups.Add(decoration.decoration_id, group);
				}
			}
		}
		return groups;
	}

	public virtual void DecorationMapEvent(Hashtable data)
	{
		object typeValue = data["type"];
		string type = (string)RuntimeServices.Coerce(typeValue, typeof(string));
		object value = data["value"];
		// Only the ButtonEnable type acts: a truthy value plays the navi buttons' show animations,
		// and a false one plays their dismiss animations.
		if (!(type == "ButtonEnable"))
		{
			return;
		}
		if (RuntimeServices.ToBool(value))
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
	/// Clears the list through MapDecoFormatEvent, which this class also handles, then asks the
	/// decoration GUI to save and returns to the map top with DECO.
	/// </summary>
	public virtual void BackButtonTap()
	{
		SoundManager.SE("cancel_back");
		TutorialController.DecoState("17");
		EventDispatcher.dispatchEvent<bool>("MapDecoFormatEvent", true);
		Hashtable data = new Hashtable { 
		{
			"type",
			"Save"
		}, 
		{
			"value",
			0
		} };
		EventDispatcher.dispatchEvent<Hashtable>("DecorationGUIEvent", data);
		EventDispatcher.dispatchEvent<string>("MapTopEvent", "DECO");
	}

	public virtual void DecorateButtonTap()
	{
		SoundManager.SE("popup_list");
		StartCoroutine(SetDecorationList());
		mapDecoInfoController.Off();
	}

	/// <summary>
	/// Slide dismisses the panel only while openFlag is set; this also runs on every list selection
	/// through DecoListSelectedEvent.
	/// </summary>
	public virtual void CloseButtonTap()
	{
		SoundManager.SE("popup_list");
		mapDecoListController.ListFormat();
		Slide();
		mapDecoInfoController.On();
	}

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

	internal void InventoryLoaded(List<DecorationModel.Decoration> data)
	{
		// SendMessage passes the grouped dictionary to ListSet; an empty inventory instead shows
		// the empty marker and clears the list.
		Dictionary<int, List<DecorationModel.Decoration>> groups = DecorationSameIdDict(data);
		if (data.Count > 0)
		{
			empty.gameObject.active = false;
			mapDecoListController.SendMessage("ListSet", groups);
		}
		else
		{
			empty.gameObject.active = true;
			mapDecoListController.SendMessage("ListFormat");
		}
	}

	/// <summary>
	/// Adapts the Boo callable interface to InventoryLoaded; args[0] must be the inventory list.
	/// </summary>
	private sealed class InventoryCallback : Boo.Lang.ICallable
	{
		private readonly MapDecoController owner;

		public InventoryCallback(MapDecoController owner)
		{
			this.owner = owner;
		}

		public object Call(object[] args)
		{
			owner.InventoryLoaded((List<DecorationModel.Decoration>)args[0]);
			return null;
		}
	}
}
