/*
 * Drives the gift screen: it loads the gift list, opens an alert for the chosen gift, collects the
 * partners picked as recipients, then sends the gift to each one and deducts the total from the
 * user's balance. Start pairs each event name with the method of the same name, and OnDestroy
 * removes the same seven. The chosen item is kept in giftHash and its per-recipient prices in coin
 * and cash. partnerIDList holds the picked partner ids and is emptied each time the partner panel
 * opens. Coroutines order the panel moves, with short waits before each list reload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;

[System.Serializable]
public class GiftController : MonoBehaviour {
    public Transform shield;
    public UIPanelManager panels;
    public UIPanelManager naviPanels;
    public GiftListController giftListController;
    public GiftPartnerListController giftPartnerListController;
    public GiftAlertController giftAlertController;
    public Animation giftDoneAnime;
    /// <summary>
    /// Coin price per recipient, copied from giftAlertController when a gift is decided; zero means
    /// no coin is charged.
    /// </summary>
    private	int coin;
    /// <summary>
    /// Cash price per recipient, copied the same way; zero means no cash is charged.
    /// </summary>
    private int cash;
    /// <summary>
    /// Last item passed to GiftItemSelectedEvent; SendGiftButtonTap reads its "id" as the gift to
    /// send.
    /// </summary>
    private Hashtable giftHash;
    /// <summary>
    /// Ids of the partners ticked as recipients, kept without duplicates; each entry gets one send
    /// request.
    /// </summary>
    private List<string> partnerIDList;

    public GiftController() {
        // Created here so GiftPartnerSelectedEvent and SendGiftButtonTap can use the list before
        // GoToPartner first replaces it.
        partnerIDList = new List<string>();
    }

    public void Start() {
        EventDispatcher.addEventListener("ShieldEvent", this, "ShieldEvent");
        EventDispatcher.addEventListener("AddPartnerEvent", this, "AddPartnerEvent");
        EventDispatcher.addEventListener("GiftFormatEvent", this, "GiftFormatEvent");
        EventDispatcher.addEventListener("GiftItemSelectedEvent", this, "GiftItemSelectedEvent");
        EventDispatcher.addEventListener("GiftItemDecideEvent", this, "GiftItemDecideEvent");
        EventDispatcher.addEventListener("GiftPartnerSelectedEvent", this, "GiftPartnerSelectedEvent");
        EventDispatcher.addEventListener("GiftUpdate", this, "GiftUpdate");
        // Starts the first gift list load with no extra data; the dispatch that follows turns the
        // shield off through ShieldEvent.
        StartCoroutine_Auto(GiftStart(null));
        EventDispatcher.dispatchEvent("ShieldEvent", false);
    }

    public void OnDestroy() {
        EventDispatcher.removeEventListener("ShieldEvent", this, "ShieldEvent");
        EventDispatcher.removeEventListener("AddPartnerEvent", this, "AddPartnerEvent");
        EventDispatcher.removeEventListener("GiftFormatEvent", this, "GiftFormatEvent");
        EventDispatcher.removeEventListener("GiftItemSelectedEvent", this, "GiftItemSelectedEvent");
        EventDispatcher.removeEventListener("GiftItemDecideEvent", this, "GiftItemDecideEvent");
        EventDispatcher.removeEventListener("GiftPartnerSelectedEvent", this, "GiftPartnerSelectedEvent");
        EventDispatcher.removeEventListener("GiftUpdate", this, "GiftUpdate");
    }

    public void ShieldEvent(bool flag) {
        // The shield is shown while flag is true, for example while the invite view opened by
        // InviteFriendsButtonTap is up.
        this.shield.gameObject.active = flag;
    }

    public void GiftFormatEvent(bool flag) {
        // Empties both the gift list and the partner list; the flag is ignored.
        giftListController.ListFormat();
        giftPartnerListController.ListFormat();
    }

    public void AddPartnerEvent(bool flag) {
        // The gas and cash display is hidden while the add-partner view is shown, and shown again
        // when it closes.
        CommonGUIController.GasCashSwitch(!flag);
        CommonGUIController.AddPartner(flag);
    }

    /// <summary>
    /// Brings in the gift panels, waits half a second, then requests the gift list. The reply's
    /// "gifts" entry is coerced to an ArrayList and handed to the list controller together with
    /// hash, which is null on a plain reload.
    /// </summary>
    public IEnumerator GiftStart(Hashtable hash) {
        GoToGift();
        yield return new WaitForSeconds(0.5f);
        GameModels.gift.CallList(new HashtableCallable(delegate(Hashtable data) {
            object gifts = data["gifts"];
            if (!(gifts is ArrayList)) {
                gifts = RuntimeServices.Coerce(gifts, typeof(ArrayList));
            }
            ArrayList giftList = (ArrayList)gifts;
            giftListController.ListSet(giftList, hash);
        }));
    }

    /// <summary>
    /// Same reload as GiftStart, but without moving panels and with no extra data, for when the
    /// gift panel is already on screen.
    /// </summary>
    public IEnumerator GiftStartBack() {
        yield return new WaitForSeconds(0.5f);
        GameModels.gift.CallList(new HashtableCallable(delegate(Hashtable data) {
            object gifts = data["gifts"];
            if (!(gifts is ArrayList)) {
                gifts = RuntimeServices.Coerce(gifts, typeof(ArrayList));
            }
            ArrayList giftList = (ArrayList)gifts;
            giftListController.ListSet(giftList, null);
        }));
    }

    public void GiftUpdate(Hashtable hash) {
        // Reloads through GiftStart, so the panels are brought in again and hash reaches the list
        // controller.
        StartCoroutine_Auto(GiftStart(hash));
    }

    public void GiftItemSelectedEvent(Hashtable hash) {
        // Kept so the send step knows which gift was chosen, even for types that open no alert.
        giftHash = hash;
        object typeValue = hash["type"];
        if (!(typeValue is string)) {
            typeValue = RuntimeServices.Coerce(typeValue, typeof(string));
        }
        string type = (string)typeValue;
        // A decoration that is not yet opened asks to unlock with cash. An opened decoration, gas
        // and help tickets ask to use coin. Any other type opens nothing.
        if (type == "decoration") {
            if (!RuntimeServices.UnboxBoolean(hash["is_opened"])) {
                giftAlertController.UnlockCash(hash);
            }
            else {
                giftAlertController.UseCoin(hash);
            }
        }
        else if (type == "gas" || type == "help_ticket") {
            giftAlertController.UseCoin(hash);
        }
    }

    public void GiftItemDecideEvent(Hashtable hash) {
        // Takes the per-recipient prices the alert ended up with; they stay fixed until the next
        // decide.
        coin = giftAlertController.coin;
        cash = giftAlertController.cash;
        LogUtil.LogA("Coin", coin);
        LogUtil.LogA("Cash", cash);
        giftListController.ListFormat();
        int id = RuntimeServices.UnboxInt32(hash["id"]);
        List<PartnerModel.HelpablePartner> onlinePartners = new List<PartnerModel.HelpablePartner>();
        // Partners arrive in a callback. With at least one, their online state is checked, they
        // are sorted alphabetically, and the partner list is filled by a coroutine on its own
        // controller. With none, the empty-list placeholder is shown instead.
        GameModels.partner.CallAllListByGift(0, 1, onlinePartners, new CallableAction<int, List<PartnerModel.HelpablePartner>>(delegate(int count, List<PartnerModel.HelpablePartner> partners) {
            if (count > 0) {
                MapGlobalController.CheckOnline(new List<PartnerModel.Partner>(partners));
                partners.Sort(MapGlobalController.alphabetical);
                giftPartnerListController.StartCoroutine_Auto(giftPartnerListController.ListSet(hash, partners));
            }
            else {
                giftPartnerListController.emptyListObject.gameObject.SetActiveRecursively(true);
            }
        }));
        // Runs before the partner reply arrives, so the panel slides in at once and the recipient
        // list starts empty.
        GoToPartner();
    }

    public void BackButtonTap() {
        SoundManager.SE("cancel_back");
        // Returns to the gift panel, clears the partner rows and reloads the gifts without moving
        // panels again.
        BackToGift();
        giftPartnerListController.ListFormat();
        StartCoroutine_Auto(GiftStartBack());
    }

    public void BackToOfficeButtonTap() {
        SoundManager.SE("cancel_back");
        // Clears both lists through GiftFormatEvent before the scene changes.
        EventDispatcher.dispatchEvent("GiftFormatEvent", true);
        SceneController.GiftToOffice();
    }

    public void SendGiftButtonTap() {
        SoundManager.SE("decide");
        // With no recipient picked, the tap only plays the sound.
        if (partnerIDList.Count == 0) {
            return;
        }
        int remainCoin = GameModels.user.Coin();
        int remainCash = GameModels.user.Cash();
        // The total is the price times the number of recipients. For example, 100 coin to 3
        // partners costs 300: a balance of 250 shows the coin error and sends nothing, while a
        // balance of 500 leaves remainCoin at 200. checked makes an overflow throw instead of
        // wrapping.
        if (coin > 0) {
            int myCoin = GameModels.user.Coin();
            int sendCoin = checked(coin * partnerIDList.Count);
            if (myCoin < sendCoin) {
                giftAlertController.CoinError(null);
                return;
            }
            remainCoin = checked(myCoin - sendCoin);
        }
        // Cash is checked the same way and also reports through CoinError; both checks pass before
        // any send starts.
        if (cash > 0) {
            int myCash = GameModels.user.Cash();
            int sendCash = checked(cash * partnerIDList.Count);
            if (myCash < sendCash) {
                giftAlertController.CoinError(null);
                return;
            }
            remainCash = checked(myCash - sendCash);
        }
        // Shared by all the send callbacks below. The new balances are written only when the reply
        // count reaches the number of recipients, so once, after the last reply.
        int responseCount = 0;
        int partnersCount = partnerIDList.Count;

        // One send request per recipient, each using the gift id stored by GiftItemSelectedEvent.
        foreach (string partnerID in partnerIDList) {
            GameModels.gift.CallSend(RuntimeServices.UnboxInt32(giftHash["id"]), partnerID, new HashtableCallable(delegate(Hashtable data) {
                responseCount = checked(responseCount + 1);
                if (responseCount >= partnersCount) {
                    if (cash > 0) {
                        GameModels.user.Cash(remainCash);
                    }
                    if (coin > 0) {
                        GameModels.user.Coin(remainCoin);
                    }
                }
            }));
        }
        // The done animation starts right away, without waiting for the replies.
        GoToAnime();
    }

    public void InviteFriendsButtonTap() {
        SoundManager.SE("select");
        // Raises the shield and opens the add-partner view, which also hides the gas and cash
        // display, then reloads the gifts behind it.
        EventDispatcher.dispatchEvent("ShieldEvent", true);
        EventDispatcher.dispatchEvent("AddPartnerEvent", true);
        StartCoroutine_Auto(GiftStartBack());
    }

    public void GoToGift() {
        panels.BringIn("GiftPanel");
        naviPanels.BringIn("NaviGiftPanel");
    }

    public void GoToPartner() {
        // A new list each time, so recipients picked on an earlier visit are dropped.
        partnerIDList = new List<string>();
        panels.BringIn("GiftPartnerPanel");
        naviPanels.BringIn("NaviGiftPartnerPanel");
    }

    public void GoToAnime() {
        panels.BringIn("AnimePanel");
        // The navigation panel is dismissed while the done animation plays.
        naviPanels.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);
        giftDoneAnime.Play();
        StartCoroutine_Auto(GoToEnd());
    }

    public IEnumerator GoToEnd() {
        // After two seconds, GiftStart brings the gift panels back and reloads the list.
        yield return new WaitForSeconds(2.0f);
        StartCoroutine_Auto(GiftStart(null));
    }

    public void BackToGift() {
        panels.BringIn("GiftPanel", UIPanelManager.MENU_DIRECTION.Backwards);
        naviPanels.BringIn("NaviGiftPanel", UIPanelManager.MENU_DIRECTION.Backwards);
    }

    public void GiftPartnerSelectedEvent(Hashtable hash) {
        // The hash carries the partner and a toggle state name; only "On" and "Off" change
        // anything.
        object partnerValue = hash["partner"];
        if (!(partnerValue is PartnerModel.Partner)) {
            partnerValue = RuntimeServices.Coerce(partnerValue, typeof(PartnerModel.Partner));
        }
        PartnerModel.Partner partner = (PartnerModel.Partner)partnerValue;
        object stateValue = hash["stateName"];
        if (!(stateValue is string)) {
            stateValue = RuntimeServices.Coerce(stateValue, typeof(string));
        }
        string stateName = (string)stateValue;
        string id = partner.id;
        string name = partner.name;
        string image = partner.image;
        int level = partner.level;
        int credit = partner.credit;
        int cheer_count = partner.remaining_cheer_count;
        int[] areas = partner.opened_areas;
        // An id is added only when it is absent and turned On, and removed only when it is present
        // and turned Off, so repeated events leave no duplicates.
        int index = GetPartnerIndex(id);
        if (index == -1) {
            if (stateName == "On") {
                partnerIDList.Add(id);
            }
        }
        else if (stateName == "Off") {
            partnerIDList.Remove(id);
        }
    }

    /// <summary>
    /// Linear search that returns the position of the first id equal to checkid under CompareTo, or
    /// -1 when none matches, as with an empty list.
    /// </summary>
    public int GetPartnerIndex(string checkid) {
        var index = 0;
        foreach (string partnerID in partnerIDList) {
            if (partnerID.CompareTo(checkid) == 0) {
                return index;
            }
            index = checked(index + 1);
        }
        return -1;
    }
}
