/*
 * Drives one row of the news list. ItemSet reads the row's itemData Hashtable, finds the row's
 * parts under the parent UIListItemContainer, and shows or hides each part by moving it in z.
 * Accept, Reject and OK taps branch on the update type. Most types finish at once through
 * AcceptCommon, RejectCommon or OkCommon, while offers and relay requests first wait for a server
 * callback. Gift and partner rejections first go through a caution alert, whose confirmation
 * returns as an event that each row checks against its own itemData. Every finished action shows a
 * result label, sets actionLabelFlag and removes the update's notification.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class NewsItemController : MonoBehaviour
{

    /// <summary>
    /// Opens the caution alert for offer rejections and the server-error alert for a failed relay
    /// accept.
    /// </summary>
    public		NewsItemAlertController		newsItemAlertController;

    /// <summary>
    /// Set by SetNewsListController or SetMoreButton. OkButtonTap uses it without a null check,
    /// while MoreButtonTap checks it first.
    /// </summary>
    private		NewsListController			newsListController;

    /// <summary>
    /// Cached in OnEnable. SetChild finds every part through it, so OnEnable must have run before
    /// ItemSet or SetMoreButton.
    /// </summary>
    private		UIListItemContainer			item;
    private		Transform					giftBack;
    private		PackedSprite				icon;
    private		SpriteText					titleText;
    private		SpriteText					fromLabel;
    private		SpriteText					nameText;
    private		Transform					acceptButton;
    private		Transform					rejectButton;
    private		Transform					okButton;
    private		Transform					goMapButton;
    private		PackedSprite				actionLabel;
    private		Transform					getPoint;
    private		SpriteText					expText;
    private		SpriteText					trustText;
    private		Transform					imageBox;
    private		Transform					moreButton;

    /// <summary>
    /// Keys read across this class: giftBackActiveFlag, iconIndex, title, name, image,
    /// rejectButtonActiveFlag, decoration_id, type, id and userId.
    /// </summary>
    private		Hashtable					itemData;
    private		UpdateModel.BaseUpdate		update;

    /// <summary>
    /// Set to true by every *Common method and never cleared in this class. From then on, ItemSet
    /// shows the result label in place of the buttons.
    /// </summary>
    private		bool						actionLabelFlag;

    /// <summary>
    /// The events come from NewsItemAlertController.AlertYes. OnDestroy removes the listeners so
    /// that a destroyed row no longer receives them.
    /// </summary>
    public virtual void Start()
    {
        EventDispatcher.addEventListener("GiftOfferRejectEvent", this, "GiftOfferRejectEvent");
        EventDispatcher.addEventListener("PartnerOfferRejectEvent", this, "PartnerOfferRejectEvent");
    }

    public virtual void OnDestroy()
    {
        EventDispatcher.removeEventListener("GiftOfferRejectEvent", this, "GiftOfferRejectEvent");
        EventDispatcher.removeEventListener("PartnerOfferRejectEvent", this, "PartnerOfferRejectEvent");
    }

    /// <summary>
    /// On a first enable itemData is still null, so only item is cached. Later enables call ItemSet
    /// again with the stored data, which restores the row's shown state.
    /// </summary>
    public virtual void OnEnable()
    {
        GameObject parent = transform.parent.gameObject;
        item = (UIListItemContainer)parent.GetComponent("UIListItemContainer");

        if (itemData == null) return;

        ItemSet(itemData, update);
    }

    /// <summary>
    /// Visibility is set through ChangeZ: -1 brings a part forward and 1 sends it back.
    /// SetMoreButton shows this by giving -1 only to the more button.
    /// </summary>
    public virtual void ItemSet (Hashtable itemData, UpdateModel.BaseUpdate update)
    {
        this.itemData = itemData;
        this.update = update;

        // These unboxing casts throw if a key is missing or holds another type.
        // giftBackActiveFlag, iconIndex and rejectButtonActiveFlag must be a boxed bool, int and
        // bool.
        bool	giftBackActiveFlag = (bool)itemData["giftBackActiveFlag"];
        int iconIndex = (int)itemData["iconIndex"];
        string title = itemData["title"] as string;
        string name = itemData["name"] as string;
        string image = itemData["image"] as string;
        bool rejectButtonActiveFlag = (bool)itemData["rejectButtonActiveFlag"];

        // Must run before any part below is touched, since the fields are filled here.
        SetChild();

        if(giftBackActiveFlag) ChangeZ(giftBack, -1);
        else ChangeZ(giftBack, 1);

        // An iconIndex of -1 selects a decoration sprite instead of an icon frame. For example,
        // decoration_id 12 loads "Images/Decorations/12" at z -1, scaled to 0.7.
        if(iconIndex != -1){
            icon.PlayAnim("Item", iconIndex);
        }else{
            int decoration_id = System.Convert.ToInt32(itemData["decoration_id"]);
            print(decoration_id);
            // Old children are destroyed so that calling ItemSet again does not stack sprites.
            // Unity's Destroy removes them at the end of the frame.
            foreach(Transform t in icon.transform){
                Destroy(t.gameObject);
            }
            GameObject spriteObj = GameObjectUtil.InstantiateSpriteFromPath("Images/Decorations/" + decoration_id.ToString() ,new Vector3(0, 0, -1), icon.transform, "GUI");
            spriteObj.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        }
        if(title != null) titleText.Text = title;
        // With a name, the from label, the name and the go-map button come forward. Without one,
        // nameText is emptied but not moved, while the from label and the go-map button go back.
        if(name != null && name != string.Empty){
            nameText.Text = name;
            ChangeZ(fromLabel.transform, -1);
            ChangeZ(nameText.transform, -1);
            ChangeZ(goMapButton, -1);
        }else{
            nameText.Text = string.Empty;
            ChangeZ(fromLabel.transform, 1);
            ChangeZ(goMapButton, 1);
        }

        // A row that was already handled shows only its label; the buttons keep whatever z they
        // had.
        if(actionLabelFlag){
            ChangeZ(actionLabel.transform, -1);
        }else{
            ChangeZ(actionLabel.transform, 1);
            // true shows accept and reject and hides OK, and false shows OK alone.
            if(rejectButtonActiveFlag){
                ChangeZ(rejectButton, -1);
                ChangeZ(acceptButton, -1);
                ChangeZ(okButton, 1);
            }else{
                ChangeZ(rejectButton, 1);
                ChangeZ(acceptButton , 1);
                ChangeZ(okButton, -1);
            }
        }

        // Clears any earlier image, including one added by ProfileIconLoad.
        foreach(Transform t in 	imageBox){
            Destroy(t.gameObject);
        }

        if(image != null && image != string.Empty){
            // A string longer than one character is downloaded as a URL. A single character names
            // a status sprite, so "x" loads "Images/Status/x".
            if (image.Length > 1) {
                StartCoroutine (ProfileIconLoad (image, imageBox));
            } else {
                GameObject go = GameObjectUtil.InstantiateSpriteFromPath ("Images/Status/" + image, new Vector3 (0, 0, 0), imageBox, "GUI");
                go.transform.localScale = new Vector3 (0.7f, 0.7f, 0.7f);
            }
        }
    }

    /// <summary>
    /// Each Find looks for a fixed child name. If a child is missing, Find returns null and the
    /// GetComponent call after it throws.
    /// </summary>
    public virtual void SetChild ()
    {
        giftBack = item.transform.Find("GiftBack");
        icon = item.transform.Find("Icon").GetComponent("PackedSprite") as PackedSprite;
        titleText = item.transform.Find("TitleText").GetComponent("SpriteText") as SpriteText;
        nameText = item.transform.Find("NameText").GetComponent("SpriteText") as SpriteText;
        fromLabel = item.transform.Find("FromLabel").GetComponent("SpriteText") as SpriteText;
        acceptButton = item.transform.Find("AcceptButton");
        rejectButton = item.transform.Find("RejectButton");
        okButton = item.transform.Find("OkButton");
        moreButton = item.transform.Find("MoreButton");
        goMapButton = item.transform.Find("GoMapButton");
        actionLabel = item.transform.Find("ActionLabel").GetComponent("PackedSprite") as PackedSprite;
        getPoint = item.transform.Find("GetPoint");
        // ExpText and TrustText are children of GetPoint, not of the row itself.
        expText = getPoint.Find("ExpText").GetComponent("SpriteText") as SpriteText;
        trustText = getPoint.Find("TrustText").GetComponent("SpriteText") as SpriteText;
        imageBox = item.transform.Find("ImageBox");
    }

    public virtual void SetNewsListController (NewsListController _newsListController)
    {
        newsListController = _newsListController;
    }

    /// <summary>
    /// Turns the row into a "more" entry: every part goes back except the more button. itemData is
    /// not touched.
    /// </summary>
    public virtual void SetMoreButton (NewsListController _newsListController)
    {
        SetChild();
        newsListController = _newsListController;
        ChangeZ(giftBack, 1);
        ChangeZ(icon.transform, 1);
        ChangeZ(titleText.transform, 1);
        ChangeZ(nameText.transform, 1);
        ChangeZ(fromLabel.transform, 1);
        ChangeZ(acceptButton, 1);
        ChangeZ(rejectButton, 1);
        ChangeZ(okButton, 1);
        ChangeZ(moreButton, -1);
        ChangeZ(goMapButton, 1);
        ChangeZ(actionLabel.transform, 1);
        ChangeZ(getPoint, 1);
        ChangeZ(expText.transform, 1);
        ChangeZ(trustText.transform, 1);
        ChangeZ(imageBox, 1);
    }

    public virtual void MoreButtonTap ()
    {
        LogUtil.LogA("MoreButton", "Tap");

        // The bool conversion is false when no list controller was set. The ok-all flag is set
        // before ListSet runs, and the OK-all button is shown again afterwards.
        if((bool)newsListController){
            NewsController.Instance().SetNotOkAllButtonTapFlag();
            newsListController.ListSet();
            NewsController.Instance().ShowOkAllButton();
        }
    }

    /// <summary>
    /// The 50x50 size is only a placeholder, because LoadImage resizes the texture to the decoded
    /// image. A failed download leaves the icon out.
    /// </summary>
    public virtual IEnumerator ProfileIconLoad (string url, Transform target)
    {
        // The yield waits for the download to finish. On an error the coroutine ends without
        // adding a sprite.
        WWW www = new WWW(url);

        yield return www;
        if (www.error != null) yield break;

        Texture2D tex = new Texture2D(50, 50);
        tex.LoadImage(www.bytes);

        // Placed at z -3 in front of the image box contents.
        GameObject go = GameObjectUtil.InstantiateSpriteFromTexture(tex, new Vector3(0, 0, -3), target, "GUI");
        go.name = "iconService";
    }

    public virtual void SelectButtonTap ()
    {

    }

    /// <summary>
    /// Gift and partner offers call AcceptCommon only once the server accept calls back, and the
    /// data passed to that callback is ignored. CHEER and the native purchase types do nothing.
    /// </summary>
    public virtual void AcceptButtonTap ()
    {
        SoundManager.SE("select");

        switch ((UpdateModel.Type)itemData["type"])
        {
            case UpdateModel.Type.GAS_ADDED:
                AcceptCommon();
                break;
            case UpdateModel.Type.ARRIVE:
                AcceptCommon();
                break;
            case UpdateModel.Type.CHEER:
                break;
            case UpdateModel.Type.OWN_CHEER:
                AcceptCommon();
                break;
            case UpdateModel.Type.RELAY_OFFER:
                AcceptCommon();
                break;
            case UpdateModel.Type.RELAY_ACCEPTED:
                AcceptCommon();
                break;
            case UpdateModel.Type.CASH_ABOUT_TO_EXPIRE:
                AcceptCommon();
                break;
            case UpdateModel.Type.GIFT_OFFER:
                GameModels.gift.CallAccept((string)itemData["id"], ToCallable((Hashtable data) =>AcceptCommon()));
                break;
            case UpdateModel.Type.GIFT_REFUNDED:
                AcceptCommon();
                break;
            case UpdateModel.Type.PARTNER_OFFER:
                GameModels.partner.CallAccept((string)itemData["id"], ToCallable((Hashtable data) => AcceptCommon()));
                break;
            case UpdateModel.Type.PARTNER_ACCEPTED:
                AcceptCommon();
                break;
            case UpdateModel.Type.TITLE:
                AcceptCommon();
                break;
            case UpdateModel.Type.NATIVE_PURCHASE_COMPLETED:
            case UpdateModel.Type.NATIVE_CASH_ADDED:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows label frame 0 and hides accept and reject. The OK button is left where it was.
    /// </summary>
    public virtual void AcceptCommon ()
    {
        ChangeZ(actionLabel.transform , -1);
        actionLabel.PlayAnim("Label", 0);
        ChangeZ(rejectButton, 1);
        ChangeZ(acceptButton, 1);
        actionLabelFlag = true;
        GameModels.user.RemoveNotification(update);
    }

    /// <summary>
    /// Gift and partner offers are not rejected here. They open a caution alert whose text comes
    /// from W38 or W39 for the user's language. Confirming it dispatches the reject event, which
    /// reaches GiftOfferRejectEvent or PartnerOfferRejectEvent.
    /// </summary>
    public virtual void RejectButtonTap ()
    {
        SoundManager.SE("select");

        switch ((UpdateModel.Type)itemData["type"])
        {
            case UpdateModel.Type.GAS_ADDED:
                RejectCommon();
                break;
            case UpdateModel.Type.ARRIVE:
                RejectCommon();
                break;
            case UpdateModel.Type.CHEER:
                break;
            case UpdateModel.Type.OWN_CHEER:
                RejectCommon();
                break;
            case UpdateModel.Type.RELAY_OFFER:
                RejectCommon();
                break;
            case UpdateModel.Type.RELAY_ACCEPTED:
                RejectCommon();
                break;
            case UpdateModel.Type.CASH_ABOUT_TO_EXPIRE:
                RejectCommon();
                break;
            case UpdateModel.Type.GIFT_OFFER:
                newsItemAlertController.Caution(itemData, WordManager.W38[GameModels.user.Language()] as string);
                break;
            case UpdateModel.Type.GIFT_REFUNDED:
                RejectCommon();
                break;
            case UpdateModel.Type.PARTNER_OFFER:
                newsItemAlertController.Caution(itemData, WordManager.W39[GameModels.user.Language()] as string);
                break;
            case UpdateModel.Type.PARTNER_ACCEPTED:
                RejectCommon();
                break;
            case UpdateModel.Type.TITLE:
                RejectCommon();
                break;
            case UpdateModel.Type.NATIVE_PURCHASE_COMPLETED:
            case UpdateModel.Type.NATIVE_CASH_ADDED:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same as AcceptCommon except that it shows label frame 1.
    /// </summary>
    public virtual void RejectCommon ()
    {
        ChangeZ(actionLabel.transform , -1);
        actionLabel.PlayAnim("Label", 1);
        ChangeZ(rejectButton, 1);
        ChangeZ(acceptButton, 1);
        actionLabelFlag = true;
        GameModels.user.RemoveNotification(update);
    }

    /// <summary>
    /// The event reaches every row; only the row whose itemData it carries acts on it.
    /// </summary>
    public virtual void GiftOfferRejectEvent (Hashtable itemData)
    {
        // Using != on Hashtables compares references. The match therefore relies on AlertYes
        // passing the very instance this row gave to Caution.
        if (itemData != this.itemData) return;
        GameModels.gift.CallReject((string)itemData["id"], ToCallable((Hashtable data) =>RejectCommon()));
    }

    public virtual void PartnerOfferRejectEvent (Hashtable itemData)
    {
        // Same reference check as GiftOfferRejectEvent, for partner offers.
        if (itemData != this.itemData) return;
        GameModels.partner.CallReject((string)itemData["id"], ToCallable((Hashtable data) =>	RejectCommon()));
    }

    public virtual void OkButtonTap ()
    {
        // Outside ok-all mode, the row plays a sound, removes itself from the list's controller
        // list and hides the OK-all button. In ok-all mode it skips all three and only runs the
        // type branch.
        if(!NewsController.Instance().OkAllButtonTapFlag()){
            SoundManager.SE("select");
            newsListController.NewsItemControllerList().Remove(this);
            NewsController.Instance().HideOkAllButton();
        }

        switch ((UpdateModel.Type)itemData["type"])
        {
            case UpdateModel.Type.GAS_ADDED:
                OkCommon();
                break;
            case UpdateModel.Type.ARRIVE:
                OkCommon();
                break;
            case UpdateModel.Type.CHEER:
                break;
            case UpdateModel.Type.OWN_CHEER:
                OkCommon();
                break;
            case UpdateModel.Type.RELAY_OFFER:
                // A non-null response shows the reward texts and plays the point animation. A null
                // response shows the error alert only outside ok-all mode. OkCommon runs in both
                // cases.
                GameModels.relay.CallAccept((string)itemData["id"],  ToCallable((LevelUpResponse response, Hashtable data) =>{
                    if(response != null){
                        if(!expText.gameObject.active) expText.gameObject.active = true;
                        expText.Text = "+" + FormatterUtil.comma(response.reward_exp);
                        if(!trustText.gameObject.active) trustText.gameObject.active = true;
                        trustText.Text = "+" + FormatterUtil.comma(response.reward_credit);

                        // Uses the world position, unlike ChangeZ, which sets the local z.
                        Vector3 v = getPoint.position;
                        getPoint.position = new Vector3(v.x, v.y, -2);
                        AnimeUtil.Play(getPoint.gameObject, "GetPointAnime");

                        // A level of -1 dispatches no level-up event.
                        if(response.level != -1) EventDispatcher.dispatchEvent("MapResultsLevelupEvent", response);
                    }else if(!NewsController.Instance().OkAllButtonTapFlag()) newsItemAlertController.Error(data);
                    OkCommon();
                }));
                break;
            case UpdateModel.Type.RELAY_ACCEPTED:
                OkCommon();
                break;
            case UpdateModel.Type.CASH_ABOUT_TO_EXPIRE:
                OkCommon();
                break;
            case UpdateModel.Type.GIFT_OFFER:
                OkCommon();
                break;
            case UpdateModel.Type.GIFT_REFUNDED:
                OkCommon();
                break;
            case UpdateModel.Type.PARTNER_OFFER:
                OkCommon();
                break;
            case UpdateModel.Type.PARTNER_ACCEPTED:
                OkCommon();
                break;
            case UpdateModel.Type.TITLE:
                OkCommon();
                break;
            case UpdateModel.Type.NATIVE_PURCHASE_COMPLETED:
                OkCommon();
                break;
            case UpdateModel.Type.NATIVE_CASH_ADDED:
                OkCommon();
                break;
            default:
                break;
        }
    }

    public virtual void GoMapButtonTap ()
    {
        // The scene switches only after the partner map has been built and its callback runs.
        GameModels.partner.MakePartnerMapFromId((string)itemData["userId"], ToCallable(() => SceneController.MapToPartnerMap()));
    }

    /// <summary>
    /// Unlike the other *Common methods, this reactivates the label object if it is inactive. It
    /// shows frame 2 and hides only the OK button.
    /// </summary>
    public virtual void OkCommon ()
    {
        ChangeZ(actionLabel.transform , -1);
        if(!actionLabel.gameObject.active) actionLabel.gameObject.active = true;
        actionLabel.PlayAnim("Label", 2);
        ChangeZ(okButton, 1);
        actionLabelFlag = true;
        GameModels.user.RemoveNotification(update);
    }

    public virtual void ChangeZ (Transform target, int z)
    {
        // Keeps x and y and replaces z, so the part's layout in the row stays the same.
        target.localPosition = new Vector3(target.localPosition.x, target.localPosition.y, z);
    }

    public virtual void ChangeX (Transform target, int x)
    {
        // Keeps y and z and replaces x.
        target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z);
    }

    /// <summary>
    /// Wraps typed lambdas as Boo ICallable for the GameModels calls. This overload ignores any
    /// arguments it is given.
    /// </summary>
    private static Boo.Lang.ICallable ToCallable (System.Action callback)
    {
        return new Callback(args => callback());
    }

    private static Boo.Lang.ICallable ToCallable (System.Action<Hashtable> callback)
    {
        // Casts args[0], so a missing first argument or one of another type throws.
        return new Callback(args => callback((Hashtable)args[0]));
    }

    private static Boo.Lang.ICallable ToCallable (System.Action<LevelUpResponse, Hashtable> callback)
    {
        // Expects the response in args[0] and the data in args[1]. A null response passes the cast
        // and reaches the lambda's null branch.
        return new Callback(args => callback((LevelUpResponse)args[0], (Hashtable)args[1]));
    }

    /// <summary>
    /// Adapts an Action&lt;object[]&gt; to ICallable. Call runs the body and always returns null.
    /// </summary>
    private sealed class Callback : Boo.Lang.ICallable
    {
        private readonly System.Action<object[]> body;

        public Callback (System.Action<object[]> body)
        {
            this.body = body;
        }

        public object Call (object[] args)
        {
            body(args);
            return null;
        }
    }
}
