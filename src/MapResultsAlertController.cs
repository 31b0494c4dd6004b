/*
 * Each Open call stores the hashtable AlertController returns, and AlertOk compares that table's
 * id with the tapped alert's id to tell which dialog was answered.
 */
using System;
#pragma warning disable 219
using System.Collections;
/// <summary>
/// Shows result-screen alerts for a broken vehicle and for server errors.
/// </summary>
public class MapResultsAlertController : UnityEngine.MonoBehaviour {
    VehicleModel.Vehicle vehicle;
    VehicleModel.MasterVehicle masterVehicle;
    /// <summary>
    /// Stays null until VehicleBroken runs, and the null check in AlertOk skips it until then.
    /// </summary>
    Hashtable vehicleBrokenErrorData;
    Hashtable serverErrorData;
    public virtual void VehicleBroken() {
        var data = new Boo.Lang.Hash
            {
                {"message", WordManager.W97[GameModels.user.Language()]}
            };
        this.vehicleBrokenErrorData = AlertController.GetInstance().OpenAlert("VehicleBrokenError", this, data);
    }
    public virtual void ServerError(Hashtable hash) {
        // A request timeout gets no alert here.
        if (object.Equals(hash["error"], "RequestTimeout")) {
            return;
        }
        var data = new Boo.Lang.Hash
            {
                {"message", hash["message"]}
            };
        // The server's message is shown as given, not looked up by language like the
        // broken-vehicle text.
        this.serverErrorData = AlertController.GetInstance().OpenAlert("ServerError", this, data);
    }
    public virtual void AlertNo(Hashtable alert) {}
    public virtual void AlertYes(Hashtable alert) {}
    public virtual void AlertOk(Hashtable alert) {
        // Both checks run independently, so an alert matching neither stored id is ignored.
        if (this.vehicleBrokenErrorData != null && object.Equals(this.vehicleBrokenErrorData["id"], alert["id"])) {
            AlertController.GetInstance().CloseAlert();
            // The broken-vehicle event fires only after its alert is closed.
            EventDispatcher.dispatchEvent("VehicleBrokenOkEvent", true);
        }
        if (this.serverErrorData != null && object.Equals(this.serverErrorData["id"], alert["id"])) {
            // Closing a server error dispatches no event.
            AlertController.GetInstance().CloseAlert();
        }
    }
    public virtual void Main() {}
}
