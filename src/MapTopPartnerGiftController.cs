/*
 * Runs the gift list and gift sending on the partner screen. Selecting an item opens an alert and
 * stores that item, and the decide event sends the stored item to the partner. After a 2-second
 * animation it broadcasts events that reset the list and close the partner screen's gift panel.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MapTopPartnerGiftController : MonoBehaviour {
	
	public GiftListController giftListController;
	public GiftAlertController giftAlertController;
	public UIInteractivePanel animePanel;
	public Animation giftDoneAnime;

	/// <summary>
	/// The last item selected, kept until the decide event so its "id" can be sent.
	/// </summary>
	private Hashtable giftHash;
	
	
	public virtual void Start () {
		EventDispatcher.addEventListener ( "MapPartnerFormatEvent", this, "MapPartnerFormatEvent" );
		EventDispatcher.addEventListener ( "GiftItemSelectedEvent", this, "GiftItemSelectedEvent" );
		EventDispatcher.addEventListener ( "GiftItemDecideEvent", this, "GiftItemDecideEvent" );
		EventDispatcher.addEventListener ( "GiftUpdate", this, "GiftUpdate" );
		// The first load passes a null hash through to ListSet.
		GiftStart(null);
		}
	
	public virtual void OnDestroy () {
		EventDispatcher.removeEventListener ( "MapPartnerFormatEvent", this, "MapPartnerFormatEvent" );
		EventDispatcher.removeEventListener ( "GiftItemSelectedEvent", this, "GiftItemSelectedEvent" );
		EventDispatcher.removeEventListener ( "GiftItemDecideEvent", this, "GiftItemDecideEvent" );
		EventDispatcher.removeEventListener ( "GiftUpdate", this, "GiftUpdate" );
		}
	
	public virtual void MapPartnerFormatEvent ( bool flag ) {
		giftListController.ListFormat();
		}
	
	public virtual void GiftStart ( Hashtable hash ) {
		GameModels.gift.CallList(new HashtableCallable(delegate(Hashtable data) {
			ArrayList gifts = (ArrayList)data["gifts"];
			giftListController.ListSet(gifts, hash);
			}));
		}
	
	/// <summary>
	/// Reloads the list from the server, passing the event's hash on to ListSet.
	/// </summary>
	public virtual void GiftUpdate ( Hashtable hash ) {
		GiftStart(hash);
		}
	
	public virtual void GiftItemSelectedEvent ( Hashtable hash ) {
		giftHash = hash;
		string type = (string)hash["type"];
		switch(type) {
			case "decoration":
				// An unopened decoration leads to the unlock alert; opened ones, gas and help
				// tickets go to the coin alert. Unknown types are stored but open no alert.
				if ( !System.Convert.ToBoolean(hash["is_opened"]) ) giftAlertController.UnlockCash(hash);
				else giftAlertController.UseCoin(hash);
				break;
			case "gas":
				giftAlertController.UseCoin(hash);
				break;
			case "help_ticket":
				giftAlertController.UseCoin(hash);
				break;
			}
		}
	
	public virtual void GiftItemDecideEvent ( Hashtable hash ) {
		// The event's own hash is ignored; the id comes from the item stored at selection. The
		// animation runs on any reply, without checking its contents.
		GameModels.gift.CallSend(System.Convert.ToInt32(giftHash["id"]), GameModels.partner_user.UserId(), new HashtableCallable(delegate(Hashtable data) {
			GoToAnime();
			}));
		}
	
	public virtual void GoToAnime () {
		animePanel.BringIn();
		giftDoneAnime.Play();
		StartCoroutine_Auto(GoToEnd());
		}
	
	public virtual IEnumerator GoToEnd () {
		yield return new WaitForSeconds(2.0f);
		animePanel.Dismiss();
		// The format event resets the list, and the gift event makes MapTopPartnerController hide
		// its gift button and panel.
		EventDispatcher.dispatchEvent<bool>("MapPartnerFormatEvent", true);
		EventDispatcher.dispatchEvent<bool>("MapPartnerGiftEvent", true);
		}
}
