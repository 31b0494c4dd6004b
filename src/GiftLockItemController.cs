/*
 * Fills one row of a UI list from a Hashtable that describes a lockable gift: its name, its cash
 * cost, the level that unlocks it and a decoration icon. OnEnable caches the parent list item
 * container and, if data was set before, runs ItemSet again so a re-enabled row redraws. ItemSet
 * needs that container, so it must run after OnEnable. SelectButtonTap plays a sound and
 * dispatches the stored Hashtable as GiftItemSelectedEvent.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GiftLockItemController : MonoBehaviour
{
	private UIListItemContainer item;
	private Transform iconBox;
	private SpriteText nameText;
	private SpriteText coinCashText;
	private SpriteText requiresLevelText;

	private Hashtable itemData;

	public virtual void OnEnable()
	{
		GameObject parentObject = transform.parent.gameObject;
		item = (UIListItemContainer)parentObject.GetComponent("UIListItemContainer");

		// On the first enable no data has been set yet, so the row is left as it is.
		if (itemData == null) return;
		ItemSet(itemData);
	}

	public virtual void ItemSet(Hashtable hash)
	{
		itemData = hash;

		// Numbers are converted (JSON gives doubles); the other keys are cast directly, so a value of
		// another type throws here.
		int id                = System.Convert.ToInt32(hash["id"]);
		string type           = (string)hash["type"];
		string name           = (string)hash["name"];
		int coin              = System.Convert.ToInt32(hash["coin"]);
		int cash_to_open      = System.Convert.ToInt32(hash["cash_to_open"]);
		int level_to_open     = System.Convert.ToInt32(hash["level_to_open"]);
		bool is_opened        = (bool)hash["is_opened"];

		iconBox          = item.transform.Find("IconBox");
		nameText         = (SpriteText)item.transform.Find("NameText").GetComponent("SpriteText");
		coinCashText     = (SpriteText)item.transform.Find("CoinCashText").GetComponent("SpriteText");
		requiresLevelText= (SpriteText)item.transform.Find("RequiresLevelText").GetComponent("SpriteText");

		// A null name leaves the previous text in place.
		if (name != null) nameText.Text = name;
		coinCashText.Text = FormatterUtil.comma(cash_to_open);
		GameObject item_icon = null;

			int deco_id = System.Convert.ToInt32(hash["decoration_id"]);
			var deco_masters = GameModels.master.normal_decos;
			DecorationModel.Decoration deco_master;
			// When the normal table has entries, this takes the normal entry if the ID is in it,
			// and otherwise indexes special_decos with the same ID.
			if (deco_masters.Count>0) deco_master = deco_masters.ContainsKey(deco_id) ? deco_masters[deco_id] : GameModels.master.special_decos[deco_id];

			// Old icon children are removed before the new sprite is added, so a reused row does
			// not stack icons.
			foreach (Transform Child in iconBox.transform )	{
			 	Destroy(Child.gameObject); 	// Remove old icon
			}

			// The sprite path comes from the decoration ID, so decoration_id 12 loads
			// "Images/Decorations/12". The icon is then scaled to 0.7.
			item_icon = GameObjectUtil.InstantiateSpriteFromPath("Images/Decorations/"+deco_id.ToString(), new Vector3(0,0,0), iconBox.transform, "GUI");
			item_icon.transform.localScale = new Vector3 (0.7f,0.7f,0.7f);

		requiresLevelText.Text = FormatterUtil.comma(level_to_open);
	}


	public virtual void SelectButtonTap()
	{
		SoundManager.SE("select");

		EventDispatcher.dispatchEvent<Hashtable>("GiftItemSelectedEvent", itemData);
	}


	#region Z-Index helpers
	/// <summary>
	/// Changes only the local z and keeps x and y; ItemSet does not call it here.
	/// </summary>
	public virtual void ChangeZ(Transform target, int z)
	{
		target.transform.localPosition = new Vector3(
			target.transform.localPosition.x,
			target.transform.localPosition.y,
			z
		);
	}
	#endregion
}
