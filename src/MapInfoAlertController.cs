/*
 * Runs the cash purchase of a spot upgrade through two alerts. UseCash stores the spot and price
 * and opens a "CashCaution" alert. AlertYes and AlertNo compare the answering alert's "id" with
 * the stored alert data to tell which alert was answered. Confirming with enough cash calls the
 * upgrade and then dispatches "MapSpotUpgradeEvent". Confirming with too little cash opens
 * "CashError", and saying yes there sends the user to the cash store.
 */
using System;
#pragma warning disable 219
using System.Collections;
public class MapInfoAlertController : UnityEngine.MonoBehaviour {
    SpotModel.Spot spot;
    Hashtable cashCautionData;
    Hashtable cashErrorData;
    GasCashController gasCashController;
    int cash;
    /// <summary>
    /// Cached here so that AlertYes can open the cash store.
    /// </summary>
    public virtual void Awake() { gasCashController = GasCashController.GetInstance(); }
    public virtual void UseCash(SpotModel.Spot spot, int cash) {
        this.spot = spot;
        this.cash = cash;
        // The caution alert shows the localized message together with the price.
        Hashtable data = new Boo.Lang.Hash
            {
                {"message", WordManager.W15[GameModels.user.Language()]},
                {"cash", cash}
            };
        this.cashCautionData = AlertController.GetInstance().OpenAlert("CashCaution", this, data);
    }
    public virtual void AlertNo(Hashtable alert) {
        // Ids come out of Hashtables as object, so object.Equals compares their values; == on
        // object would only compare references.
        if (this.cashCautionData != null && object.Equals(this.cashCautionData["id"], alert["id"])) {
            AlertController.GetInstance().CloseAllAlert();
        }
        if (this.cashErrorData != null && object.Equals(this.cashErrorData["id"], alert["id"])) {
            AlertController.GetInstance().CloseAllAlert();
        }
    }
    public virtual void AlertYes(Hashtable alert) {
        Hashtable data = null;
        if (this.cashCautionData != null && object.Equals(this.cashCautionData["id"], alert["id"])) {
            // CheckCash decides between upgrading and showing the error alert.
            if (GameModels.user.CheckCash(cash)) {
                // On success the alert closes and the upgrade event is dispatched;
                // MapInfoController listens for it and closes the info panel.
                GameModels.spot.CallUpgradeByCash(spot.id, new HashtableCallable(delegate(Hashtable response) {
                    AlertController.GetInstance().CloseAlert();
                    EventDispatcher.dispatchEvent("MapSpotUpgradeEvent", spot.id);
                }));
            }
            else {
                data = new Boo.Lang.Hash
                    {
                        {"message", WordManager.W28[GameModels.user.Language()]}
                    };
                this.cashErrorData = AlertController.GetInstance().OpenAlert("CashError", this, data);
            }
        }
        if (this.cashErrorData != null && object.Equals(this.cashErrorData["id"], alert["id"])) {
            AlertController.GetInstance().CloseAllAlert();
            // Saying yes to the error alert closes all alerts and then opens the cash store.
            gasCashController.CashStoreButtonTap();
        }
    }
    public virtual void AlertOk(Hashtable alert) {}
    public virtual void Main() {}
}
