/*
 * Opens a ServerError alert with the W68 text for the user's language and closes all alerts when
 * that alert is confirmed; yes and no are ignored.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MapWIPAlertController : MonoBehaviour
{
	private Hashtable itemData;
	private Hashtable serverErrorData;
	
	public virtual void Error()
	{
		Hashtable hash = new Boo.Lang.Hash { {"message", WordManager.W68[GameModels.user.Language()]} };
		serverErrorData = AlertController.GetInstance().OpenAlert("ServerError", this, hash);
	}
	
	public virtual void AlertNo(Hashtable alert)
	{}
	
	public virtual void AlertYes(Hashtable alert)
	{}
	
	public virtual void AlertOk(Hashtable alert)
	{
		// Alerts are matched by their id, so OK on any other alert does nothing.
		if(serverErrorData != null && object.Equals(serverErrorData["id"], alert["id"]))
		{
			AlertController.GetInstance().CloseAllAlert();
		}
	}
}
