/*
 * Opens a localized Caution alert and handles its callbacks. AlertController calls AlertYes or
 * AlertNo with the alert's Hashtable. The id check means only the alert this object opened is
 * handled: Yes closes it and opens the help URL, and No closes every alert.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class HelpAlertController : MonoBehaviour
{
	Hashtable cautionData;
	
    public virtual void MoreDetails()
	{
	    Hashtable data = new Hashtable()
		{
			{ "message" , WordManager.W33 [ GameModels.user.Language() ] }
			,
	    };

		cautionData = AlertController.GetInstance().OpenAlert("Caution", this, data);
	}

	public virtual void AlertNo(Hashtable alert)
	{
		if (cautionData != null)
		{
			// object.Equals compares the boxed ids by value, where == on object would compare
			// references.
			if (object.Equals(cautionData["id"], alert["id"])) AlertController.GetInstance().CloseAllAlert();
		}
	}

	public virtual void AlertYes(Hashtable alert)
	{
		if (cautionData != null)
		{
			if (object.Equals(cautionData["id"], alert["id"]))
			{
				AlertController.GetInstance().CloseAlert();
				Application.OpenURL(OpenURLManager.HELP);
			}
		}
	}
	
	public virtual void AlertOk(Hashtable alert)
	{
	}
}
