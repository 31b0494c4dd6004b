/*
 * A coroutine builds the partner list two cards per row after running the base ListSet. At an even
 * index that has a following partner, it creates a row with partners[i] in the left card and
 * partners[i+1] in the right. When the count is odd, the last index creates a row with only the
 * left card filled. Each index waits for the end of a frame, so the rows appear over several
 * frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class PartnerListController : BaseList{
	/// <summary>
	/// Working fields reused on every pass; after the loop they hold only the last row built.
	/// </summary>
	UIListItemContainer item;  
    PartnerItemController partnerItemController;
    Transform partnerCard0;
    Transform partnerCard1;
    PartnerModel.Partner partner;

	public virtual IEnumerator ListSet(List<PartnerModel.Partner> partners) {
		base.ListSet ();
		int listLen = partners.Count;
		
		int i = 0;
		while (i < listLen) {
			// Example with 5 partners: indices 0 and 2 create rows (0,1) and (2,3), indices 1 and
			// 3 only wait a frame, and index 4 goes to the odd-tail branch below.
			if (i%2 == 0 && i < listLen -1) {
				item = (UIListItemContainer)list.CreateItem(listItem);
				partnerCard0 = item.transform.Find("PartnerCard0");
				partnerCard0.transform.localPosition = new Vector3(-29, 0, 0);
				partner = partners[i];
				partnerItemController = (PartnerItemController)partnerCard0.transform.Find("PartnerItemController").GetComponent("PartnerItemController");
				partnerItemController.ItemSet(partner);

				partnerCard1 = item.transform.Find("PartnerCard1");
				partnerCard1.transform.localPosition = new Vector3(29, 0, 0);
				partner = partners[i+1];
				partnerItemController = (PartnerItemController)partnerCard1.transform.Find("PartnerItemController").GetComponent("PartnerItemController");
				partnerItemController.ItemSet(partner);
			}
			if (i == listLen -1 && listLen%2 != 0) {
				item = (UIListItemContainer)list.CreateItem(listItem);
				partnerCard0 = item.transform.Find("PartnerCard0");
				partnerCard0.transform.localPosition = new Vector3(-29, 0, 0);
				partner = partners[i];
				partnerItemController = (PartnerItemController)partnerCard0.transform.Find("PartnerItemController").GetComponent("PartnerItemController");
				partnerItemController.ItemSet(partner);

				partnerCard1 = item.transform.Find("PartnerCard1");
				// The unused right card gets no partner and is moved to z 20 instead of 0.
				partnerCard1.transform.localPosition = new Vector3(29, 0, 20);
			}
		    yield return new WaitForEndOfFrame();
		    i++;
		}
	}
	
    public virtual void Main(){}
}
