using UnityEngine;
using System.Collections;
using Boo.Lang;

[System.Serializable]
public class SettingAlertController : MonoBehaviour
{
    /// <summary>
    /// Opens caution and server-error alerts through AlertController and routes the alert buttons
    /// back to the right dialog. Each open keeps the hashtable OpenAlert returns, and each handler
    /// acts only when that hashtable's "id" equals the id of the alert that fired. Caution stores
    /// the item string so that No and Yes can dispatch ServiceCancelEvent or ServiceLogOutEvent
    /// with it. An error tagged RequestTimeout opens no alert.
    /// </summary>
    public virtual void Caution(string itemData)
    {
        this.itemData = itemData;
        Hashtable t = new Hash();
        // The caution text is looked up in W49 using the current user's language.
        t["message"] = WordManager.W49[GameModels.user.Language()];
        this.cautionData = AlertController.GetInstance().OpenAlert("Caution", this, t);
    }
    public virtual void Error(Hashtable hash)
    {
        if (object.Equals(hash["error"], "RequestTimeout"))
            return;

        Hashtable t = new Hash();
        // Only the server's own "message" is shown; the rest of the error hashtable is not passed
        // on.
        t["message"] = hash["message"];
        this.serverErrorData = AlertController.GetInstance().OpenAlert("ServerError", this, t);
    }

    public virtual void AlertNo(Hashtable alert)
    {
        // The id check ignores No taps from other alerts; cautionData stays null until Caution has
        // run once.
        if (this.cautionData != null && object.Equals(this.cautionData["id"], alert["id"]))
        {
            AlertController.GetInstance().CloseAllAlert();
            EventDispatcher.dispatchEvent("ServiceCancelEvent", this.itemData);            
        }
    }

    public virtual void AlertYes(Hashtable alert)
    {
        if (this.cautionData != null && object.Equals(this.cautionData["id"], alert["id"]))
        {
            // Yes closes just the current alert with CloseAlert, while No and OK use
            // CloseAllAlert.
            AlertController.GetInstance().CloseAlert();
            EventDispatcher.dispatchEvent("ServiceLogOutEvent", this.itemData);            
        }
    }
    public virtual void AlertOk(Hashtable alert)
    {
        if (this.serverErrorData != null && object.Equals(this.serverErrorData["id"], alert["id"]))
        {
            AlertController.GetInstance().CloseAllAlert();
        }
    }
    public virtual void Main() { }
    private string itemData;
    private Hashtable cautionData;
    private Hashtable serverErrorData;
}
