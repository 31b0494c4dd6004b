/*
 * One row of the gas shop list, driven by a Hashtable with "iconIndex", "gas" and "cash" keys.
 * OnEnable finds the parent's list container, ItemSet fills the icon, title and price from it, and
 * a tap only announces the row through EventDispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GasItemController : MonoBehaviour
{
	private UIListItemContainer item;

	private PackedSprite icon;

	private SpriteText titleText;

	private SpriteText cashText;

	private Hashtable itemData;

	public virtual void OnEnable()
	{
		GameObject parentObject = transform.parent.gameObject;
		item = (UIListItemContainer)parentObject.GetComponent("UIListItemContainer");
		// Data from an earlier ItemSet is drawn again each time the row is re-enabled.
		if (!RuntimeServices.EqualityOperator(itemData, null))
		{
			ItemSet(itemData);
		}
	}

	public virtual void ItemSet(Hashtable itemData)
	{
		this.itemData = itemData;
		// All three keys are read as ints.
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
		// Listeners of GasItemSelectedEvent get this row's own table as their one argument,
		// synchronously; the row itself buys nothing.
		EventDispatcher.dispatchEvent<Hashtable>("GasItemSelectedEvent", itemData);
	}

	public virtual void Main()
	{
	}
}
