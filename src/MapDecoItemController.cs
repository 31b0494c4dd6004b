/*
 * Fills one decoration list row from a group of same-id decorations. The first entry supplies the
 * icon, name and size frame, and the group's length supplies the count shown. OnEnable finds the
 * parent row container and redraws a stored group, so a row enabled again keeps its data. ItemSet
 * reads that container, so OnEnable must run before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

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
		GameObject parentObject = transform.parent.gameObject;
		item = (UIListItemContainer)parentObject.GetComponent("UIListItemContainer");
		if (!RuntimeServices.EqualityOperator(itemData, null))
		{
			ItemSet(itemData);
		}
	}

	public virtual void ItemSet(List<DecorationModel.Decoration> list)
	{
		itemData = list;
		// The list must be non-empty; list[0] stands for the whole group, since MapDecoController
		// groups entries by decoration_id.
		DecorationModel.Decoration dec = list[0];
		int count = list.Count;
		img = item.transform.Find("Img");
		decoNameText = item.transform.Find("DecoNameText").GetComponent<SpriteText>();
		decoCountText = item.transform.Find("DecoCountText").GetComponent<SpriteText>();
		size = item.transform.Find("Size").GetComponent<PackedSprite>();
		// Old icons under Img are destroyed first, so repeated ItemSet calls do not stack sprites.
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(img.transform);
		while (enumerator.MoveNext())
		{
			Transform child = (Transform)enumerator.Current;
			UnityEngine.Object.Destroy(child.gameObject);
			UnityRuntimeServices.Update(enumerator, child);
		}
		GameObject icon = GameObjectUtil.InstantiateSpriteFromPath("Images/Decorations/" + dec.decoration_id, new Vector3(0f, 0f, 0f), img.transform, "GUI");
		icon.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		decoNameText.Text = dec.name;
		decoCountText.Text = FormatterUtil.comma(count);
		// Width 1 shows frame 0 of State and width 2 shows frame 1; any other width leaves the
		// frame unchanged.
		if (dec.width == 1)
		{
			size.PlayAnim("State", 0);
		}
		else if (dec.width == 2)
		{
			size.PlayAnim("State", 1);
		}
	}

	/// <summary>
	/// The selection event first closes the list through MapDecoController, then the NewDeco GUI
	/// event carries the group's first decoration.
	/// </summary>
	public virtual void SelectButtonTap()
	{
		SoundManager.SE("select");
		TutorialController.DecoState("15");
		DecorationModel.Decoration decoration = itemData[0];
		EventDispatcher.dispatchEvent<DecorationModel.Decoration>("DecoListSelectedEvent", decoration);
		Hashtable data = new Hashtable { 
		{
			"type",
			"NewDeco"
		}, 
		{
			"value",
			decoration
		} };
		EventDispatcher.dispatchEvent<Hashtable>("DecorationGUIEvent", data);
	}

	public virtual void Main()
	{
	}
}
