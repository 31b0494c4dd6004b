/*
 * Shows a server error alert with the given message and keeps its returned data, so that OK on
 * that same alert closes every open alert.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class AddPartnerAlertController : MonoBehaviour
{
	private Hashtable wishErrorData;
	
	public virtual void Error (string message)
	{
		Hashtable data = new Hashtable();
        data.Add("message", message);
        wishErrorData = AlertController.GetInstance().OpenAlert("ServerError", this, data);
	   	
	}
	
	public virtual void AlertNo (Hashtable alert)
	{}
	    
	public virtual void AlertYes (Hashtable alert)
	{}

	public virtual void AlertOk (Hashtable alert)
	{
		// Only the OK of the tracked error alert counts, matched by the id values of both tables.
		if (!(null == wishErrorData) && object.Equals(wishErrorData["id"], alert["id"])) {
                AlertController.GetInstance().CloseAllAlert();
        }
	}
}
