/*
 * Shows a vehicle error alert and handles its answers. No closes all alerts. Yes closes them and,
 * half a second later, dispatches TruckStoreOpenEvent with true. AlertYes returns an IEnumerator,
 * so its body runs only when it is driven as a coroutine.
 */
using System;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;
using System.Collections;

[Serializable]
public class MapMachineAlertController : MonoBehaviour
{
	public ObjectClone truckStoreClone;
	
	private Hashtable vehicleErrorData;
	
	public virtual void VehicleError()
	{
		this.vehicleErrorData = AlertController.GetInstance().OpenAlert("VehicleError", this, new Hash{{"message", WordManager.W62[GameModels.user.Language()]}});
	}
	public virtual void AlertNo(Hashtable alert)
	{
		if(!RuntimeServices.EqualityOperator(this.vehicleErrorData, null) && RuntimeServices.EqualityOperator(this.vehicleErrorData["id"], alert["id"]))
		{
			AlertController.GetInstance().CloseAllAlert();
		}
	}
	public virtual IEnumerator AlertYes(Hashtable alert)
	{
		if(!RuntimeServices.EqualityOperator(this.vehicleErrorData, null) && RuntimeServices.EqualityOperator(this.vehicleErrorData["id"], alert["id"]))
		{
			AlertController.GetInstance().CloseAllAlert();
			// The wait places the store opening half a second after the alerts close.
			yield return new WaitForSeconds(0.5f);
			EventDispatcher.dispatchEvent<bool>("TruckStoreOpenEvent", true);
		}
	}
	public virtual void AlertOk(Hashtable alert)
	{
	}
	
	
	
	public virtual void Main()
	{
	}
}
