/*
 * Shows the partner's profile screen with name, level, credit and icon, along with the player's
 * own credit, cheer count and experience bar. Start zeroes the bar, fills both sections, waits
 * half a second and then animates the panel in. With an existing partner it shows the send-gift
 * button only if the server allows a gift; otherwise it shows the add-partner button.
 * MapPartnerGiftEvent, sent by the gift controller after a gift goes out, hides the gift button
 * and panel. The static PartnerUpdate and MyUpdate refresh the screen through the first instance
 * that woke.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;

[System.Serializable]
public class MapTopPartnerController : MonoBehaviour {
	public UIInteractivePanel windowsPanel;
	public UIInteractivePanel giftPanel;
	public GameObject backButton;
	public GameObject sendGiftButton;
	public GameObject addPartnerButton;
	public UIInteractivePanel addPartnerAnimePanel;
	public Animation addPartnerDoneAnime;
	public Transform imageBox;
	public SpriteText partnerNameText;
	public SpriteText partnerLevelText;
	public SpriteText partnerCreditText;
	public SpriteText creditText;
	public SpriteText cheerText;
	public Transform expBar;
	
	private static MapTopPartnerController instance;
	
	
	
	public virtual void Awake () {
		// Only the first instance to wake becomes the static instance.
		if ( (instance) ) return;
		instance = this;
		}
	
	public virtual IEnumerator Start () {
		EventDispatcher.addEventListener ( "MapPartnerGiftEvent", this, "MapPartnerGiftEvent" );
		// The bar starts at zero width so the ScaleTo in My animates it up from empty.
		expBar.transform.localScale = new Vector3(0, 1, 1);
		PartnerUpdate();
		MyUpdate();
		yield return new WaitForSeconds(0.5f);
		windowsPanel.BringIn();
		AnimeUtil.Play(backButton, "BackButtonAnime");
		// The gift button appears only when the server reports the gift can be sent; there is no
		// else for a false reply.
		if ( GameModels.partner_user.IsPartner() )
			GameModels.partner.CallCanSendGift(GameModels.partner_user.UserId(), new CallableAction<bool>(delegate(bool can_send) {
				if(can_send) AnimeUtil.Play(sendGiftButton, "NextButtonAnime");;
			}));
		else AnimeUtil.Play(addPartnerButton, "NextButtonAnime");
		}
	
	public virtual void OnDestroy () {
		EventDispatcher.removeEventListener ( "MapPartnerGiftEvent", this, "MapPartnerGiftEvent" );
		}
	
	public virtual void MapPartnerGiftEvent ( bool flag ) {
		AnimeUtil.Play(sendGiftButton, "NextButtonAnimeDismiss");
		giftPanel.Dismiss();
		}
	
	public virtual void BackButtonTap () {
		SoundManager.SE("cancel_back");
		// Broadcasts first so the gift list resets, then leaves. A beforeScene other than "Office"
		// or "Map" leaves the scene unchanged.
		EventDispatcher.dispatchEvent<bool>("MapPartnerFormatEvent", true);
		if( SceneController.beforeScene == "Office" ) SceneController.PartnerMapToOffice();
		else if(SceneController.beforeScene == "Map") SceneController.PartnerMapToMap();
		}
	
	public virtual void NaviSendGiftButtonTap () {
		SoundManager.SE("select");
		giftPanel.BringIn();
		}
	
	public virtual void NaviAddPartnerButtonTap () {
		SoundManager.SE("select");
		FindAndOffer();
		}
	
	public virtual void FindAndOffer () {
		GameModels.partner.CallOffer(GameModels.partner_user.UserId(), new HashtableCallable(delegate(Hashtable data_offer) {
			// Only a "status" of "ok" starts the success animation; any other reply does nothing
			// visible.
			if ( System.Object.Equals(data_offer["status"], "ok") ) {
				LogUtil.LogA("Add sucessful", string.Empty);
				StartCoroutine_Auto(GoToAnime());
				}
			}));
		}
	
	/// <summary>
	/// Hides the add-partner button and plays the completion animation, closing its panel after 2
	/// seconds.
	/// </summary>
	public virtual IEnumerator GoToAnime () {
		AnimeUtil.Play(addPartnerButton, "NextButtonAnimeDismiss");
		addPartnerAnimePanel.BringIn();
		addPartnerDoneAnime.Play();
		yield return new WaitForSeconds(2.0f);
		addPartnerAnimePanel.Dismiss();
		}
	
	public virtual void CloseButtonTap () {
		SoundManager.SE("select");
		giftPanel.Dismiss();
		}
	
	public static void PartnerUpdate () {
		if ( instance == null ) return;
		instance.Partner();
		}
	
	public virtual void Partner () {
		// Returns early when there is no partner user or the name text is not assigned.
		if ( GameModels.partner_user == null ) return; 
		if( !(partnerNameText) ) return;
		GameModels.partner.CallGet(GameModels.partner_user.UserId(), new CallableAction<object>(
		delegate(object res) {
			// A failed request hands over the raw response; the panel keeps what it shows.
			PartnerModel.Partner partner = res as PartnerModel.Partner;
			if (partner == null) return;
			string name = partner.name;
			int level = partner.level;
			int credit = partner.credit;
			string image = partner.image;
			
			// Icons from earlier calls are destroyed first so only one icon remains in the box.
			foreach (Transform child in imageBox.transform) {
				GameObject.Destroy(child.gameObject);
				}
			// An image string longer than one character is loaded as a URL. A string of zero or
			// one character is used as a local sprite under "Images/Status/", shown at 0.75 scale.
			if ( 1 < image.Length ) StartCoroutine_Auto(ProfileIconLoad(image, imageBox.transform));
			else {
				GameObject icon = GameObjectUtil.InstantiateSpriteFromPath("Images/Status/" + image,
					new Vector3(0, 0, 0),
					imageBox, "GUI");
				icon.transform.localScale = new Vector3(0.75f , 0.75f , 0.75f  );
				}
			if( name != null ) partnerNameText.Text = name;
			partnerLevelText.Text = FormatterUtil.comma(level);
			partnerCreditText.Text = FormatterUtil.comma(credit);
			} ));
		}
	
	public virtual IEnumerator ProfileIconLoad ( string url, Transform target ) {
		WWW www = new WWW(url);
		yield return www;
		// On a download error the request is disposed and no icon is created, which leaves the box
		// empty.
		if (www.error != null) { www.Dispose(); yield break; }
		Texture2D tex = null;
		// The 50×50 size is only initial; LoadImage resizes the texture to the downloaded image.
		tex = new Texture2D(50, 50);
		tex.LoadImage(www.bytes);
		www.Dispose();
		GameObject go = GameObjectUtil.InstantiateSpriteFromTexture(tex,
			new Vector3(0, 0, -3),
			target.transform, "GUI");
		go.name = "iconService";
		}
	
	public static void MyUpdate () {
		if ( instance == null ) return;
		instance.My();
		}
	
	public virtual void My () {
		creditText.Text = FormatterUtil.comma(GameModels.user.Credit());
		// checked makes an overflowing subtraction throw instead of wrapping. For example, a daily
		// maximum of 5 with 2 cheers used shows "3 / 5".
		int cheer = checked(Globals.MaxCheerEachDay - GameModels.user.CheerCount());
		cheerText.Text = FormatterUtil.comma(cheer) + " / " + Globals.MaxCheerEachDay;
		
		float width = 0;
		// The experience rate becomes the bar's x scale; a rate of 0.4 scales it to 0.4 of its
		// full width.
		width = (float)GameModels.user.GetExpRate();
		if ( expBar == null ) return;
		GameObject gauge = expBar.gameObject;
		iTween.ScaleTo(gauge, new Hash {
			{ "x", width }, { "time", 1 } });
		}
}
