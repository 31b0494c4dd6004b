/*
 * One row of the cash shop list: it shows a CashListModel's icon frame and charge amount, and it
 * buys the matching product when tapped. OnEnable must run before ItemSet, because ItemSet looks
 * up Icon and TitleText under the container that OnEnable found on the parent.
 */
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

	public virtual void OnEnable()
	{
		GameObject parent = transform.parent.gameObject;
		item = (UIListItemContainer)parent.GetComponent("UIListItemContainer");
		// Data from an earlier ItemSet is drawn again each time the row is re-enabled.
		if (!RuntimeServices.EqualityOperator(itemData, null))
		{
			ItemSet(itemData);
		}
	}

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

	public virtual void SelectButtonTap()
	{
		SoundManager.SE("select");
		int iconIndex = itemData.iconIndex;
		// Only icon indexes 0, 1 and 2 map to a product; any other index plays the sound and buys
		// nothing.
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
