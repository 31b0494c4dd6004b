/*
 * Shows the confirmation and server-error alerts for one news row and handles the answers to them.
 * Caution and Error open an alert through AlertController and keep the data it returns. AlertNo,
 * AlertYes and AlertOk act only when the alert passed in has the same id as that stored data, so
 * answers to other alerts are ignored.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;

[System.Serializable]
public class NewsItemAlertController : MonoBehaviour {

    private Hashtable	itemData;
    private Hashtable	cautionData;
    private Hashtable	serverErrorData;
	
	public virtual void Caution(Hashtable itemData, string message) {
		this.itemData = itemData;
		cautionData = AlertController.GetInstance().OpenAlert("Caution", this, new Hash{{"message", message}});
	}

	public virtual void Error(Hashtable hash) {
		// A request timeout opens no alert and leaves serverErrorData as it was.
		if((hash["error"] as string) == "RequestTimeout") return;
		serverErrorData = AlertController.GetInstance().OpenAlert("ServerError", this, new Hash{{"message", hash["message"]}});
	}

	public virtual void AlertNo (Hashtable alert) {
		if(cautionData != null && object.Equals(cautionData["id"], alert["id"])) AlertController.GetInstance().CloseAllAlert();
	}

	public virtual void AlertYes (Hashtable alert)
	{
		if(cautionData != null && object.Equals(cautionData["id"], alert["id"]))
		{
			AlertController.GetInstance().CloseAlert();
			// itemData is whatever the last Caution call stored. Only the two offer types lead
			// anywhere: they become reject events, which the matching NewsItemController row
			// carries out.
			switch((UpdateModel.Type)itemData["type"])
			{
				case UpdateModel.Type.GAS_ADDED:
				case UpdateModel.Type.ARRIVE:
				case UpdateModel.Type.CHEER:
				case UpdateModel.Type.OWN_CHEER:
				case UpdateModel.Type.RELAY_OFFER:
				case UpdateModel.Type.RELAY_ACCEPTED:
				case UpdateModel.Type.CASH_ABOUT_TO_EXPIRE:
					break;
				case UpdateModel.Type.GIFT_OFFER:
					EventDispatcher.dispatchEvent("GiftOfferRejectEvent", itemData);
					break;
				case UpdateModel.Type.GIFT_REFUNDED:
					break;
				case UpdateModel.Type.PARTNER_OFFER:
					EventDispatcher.dispatchEvent("PartnerOfferRejectEvent", itemData);
					break;
				case UpdateModel.Type.PARTNER_ACCEPTED:
				case UpdateModel.Type.TITLE:
				case UpdateModel.Type.NATIVE_PURCHASE_COMPLETED:
				case UpdateModel.Type.NATIVE_CASH_ADDED:
					break;
				default:
					break;
			}

		}
	}

	public virtual void AlertOk (Hashtable alert) {
		if(serverErrorData != null && object.Equals(serverErrorData["id"], alert["id"])) AlertController.GetInstance().CloseAllAlert();
	}
}
