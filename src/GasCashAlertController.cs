/*
 * Runs the confirmation dialogs for buying gas with cash. BuyGas and MoreDetails open an alert and
 * keep the table that AlertController returns. AlertYes, AlertNo and AlertOk receive the table of
 * the alert that was answered, and they tell which dialog it was by comparing its "id" with each
 * kept table. A confirmed purchase checks the user's cash, then either asks the company model to
 * buy the gas or opens a cash shortage alert. Confirming that shortage alert opens the cash store
 * through GasCashController.
 */
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;

public class GasCashAlertController : MonoBehaviour
{
    private Hashtable itemData;
    private Hashtable cautionData;
    private Hashtable cashCautionData;
    private Hashtable cashErrorData;
    private Hashtable serverErrorData;

    private GasCashController gasCashController;

    private int cash;
    private int gas;

    public virtual void Awake()
    {
        // This reads the singleton that GasCashController sets in its own Awake, and it is null
        // when no such controller has woken yet.
        gasCashController = GasCashController.GetInstance();
    }

    public virtual void MoreDetails()
    {
        Hashtable alertData = new Hashtable();
        alertData.Add("message", WordManager.W33[GameModels.user.Language()]);

        cautionData = AlertController.GetInstance().OpenAlert("Caution", this, alertData);
    }

    public virtual void BuyGas(Hashtable itemData)
    {
        this.itemData = itemData;

        // アイテムのデータを展開
        gas = RuntimeServices.UnboxInt32(itemData["gas"]);
        // gas and cash are kept in fields because AlertYes buys with these values when the user
        // confirms later; each BuyGas call replaces them.
        cash = RuntimeServices.UnboxInt32(itemData["cash"]);

        Hashtable alertData = new Hashtable();
        alertData.Add("message", WordManager.W13[GameModels.user.Language()]);
        alertData.Add("cash", cash);

        cashCautionData = AlertController.GetInstance().OpenAlert("CashCaution", this, alertData);
    }

    public virtual void AlertNo(Hashtable alert)
    {
        // Answering No on any known dialog closes every open alert, not only the one answered; a
        // dialog that was never opened is skipped by the null check.
        if (cautionData != null && RuntimeServices.EqualityOperator(cautionData["id"], alert["id"]))    // 警告
            AlertController.GetInstance().CloseAllAlert();

        if (cashCautionData != null && RuntimeServices.EqualityOperator(cashCautionData["id"], alert["id"]))    // アイテム購入
            AlertController.GetInstance().CloseAllAlert();

        if (cashErrorData != null && RuntimeServices.EqualityOperator(cashErrorData["id"], alert["id"]))    // エラー(キャッシュ不足)
            AlertController.GetInstance().CloseAllAlert();
    }

    public virtual void AlertYes(Hashtable alert)
    {
        if (cautionData != null && RuntimeServices.EqualityOperator(cautionData["id"], alert["id"]))    // 警告
        {
            AlertController.GetInstance().CloseAllAlert();

            Application.OpenURL(OpenURLManager.CASH_EXPIRES);
        }

        if (cashCautionData != null && RuntimeServices.EqualityOperator(cashCautionData["id"], alert["id"]))    // アイテム購入
        {
            if (GameModels.user.CheckCash(cash))
            {
                AlertController.GetInstance().CloseAllAlert();

                // The reply comes back through the callback as a Hashtable. A "status" of "error"
                // opens a ServerError alert with the server's message, except a "RequestTimeout"
                // error, which shows nothing; any other reply opens nothing here.
                GameModels.company.CallBuyGas(
                    gas, new CallableAction<Hashtable>((data) => {
                        // エラー
                        if (RuntimeServices.EqualityOperator(data["status"], "error"))
                        {
                            if (RuntimeServices.EqualityOperator(data["error"], "RequestTimeout"))
                                return;
                            Hashtable alertData = new Hashtable();
                            alertData.Add("message", data["message"]);

                            this.serverErrorData = AlertController.GetInstance().OpenAlert("ServerError", this, alertData);
                        }
                    })
                );
            }
            else
            {
                // ガソリン追加・エラー(キャッシュ不足)
                Hashtable alertData = new Hashtable();
                alertData.Add("message", WordManager.W28[GameModels.user.Language()]);

                this.cashErrorData = AlertController.GetInstance().OpenAlert("CashError", this, alertData);
            }
        }

        // Confirming the shortage alert closes it and opens the cash store, so the user can buy
        // cash.
        if (cashErrorData != null && RuntimeServices.EqualityOperator(cashErrorData["id"], alert["id"]))    // エラー(キャッシュ不足)
        {
            AlertController.GetInstance().CloseAllAlert();
            gasCashController.CashStoreButtonTap();
        }
    }

    public virtual void AlertOk(Hashtable alert)
    {
        if (serverErrorData != null && RuntimeServices.EqualityOperator(serverErrorData["id"], alert["id"]))    // エラー(サーバエラー)
            AlertController.GetInstance().CloseAllAlert();
    }

    public virtual void Main()
    {
    }
}
