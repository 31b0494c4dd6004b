/*
 * Fills the gift partner list as a coroutine, one row per HelpablePartner, and hides the
 * empty-list marker on Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


[System.Serializable]
public class GiftPartnerListController : BaseList
{
	public Transform emptyListObject;
	private UIListItemContainer item;
	private GiftPartnerItemController giftPartnerItemController;


	public virtual void Awake()
	{
		this.emptyListObject.gameObject.SetActiveRecursively( false );
	}
	
	
	public virtual IEnumerator ListSet(Hashtable hash, List<PartnerModel.HelpablePartner> partners)
	{
		// The base list setup runs before any rows are added.
		ListSet();

		foreach (PartnerModel.HelpablePartner partner in partners)
		{
			item = (UIListItemContainer)list.CreateItem(listItem);
			giftPartnerItemController = (GiftPartnerItemController)item.transform.Find("GiftPartnerItemController").GetComponent("GiftPartnerItemController");
			giftPartnerItemController.ItemSet(partner);
			
			// Waits for the end of the frame after each row, so a list of N partners takes N
			// frames to fill.
			yield return new WaitForEndOfFrame();
		}
	}

}
