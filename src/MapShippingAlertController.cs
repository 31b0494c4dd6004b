/*
 * Opens localized alert dialogs for map shipping problems and reacts to the player's answer. Each
 * open method stores the Hashtable returned by OpenAlert in a field for its kind of alert. The
 * AlertNo, AlertYes and AlertOk callbacks compare the answered alert's "id" with those stored
 * tables to choose what to do. Awake must run before AlertYes, which uses the controller it
 * caches.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class MapShippingAlertController : MonoBehaviour
{
	private QuestModel.Quest quest;

	private Hashtable serverErrorData;

	private Hashtable gasErrorData;

	private Hashtable partnerErrorData;

	private GasCashController gasCashController;

	private int cash;

	public virtual void Awake()
	{
		gasCashController = GasCashController.GetInstance();
	}

	public virtual void LastShippingNow()
	{
		Hashtable data = new Boo.Lang.Hash
		{
			{
				"message",
				WordManager.W31[GameModels.user.Language()]
			}
		};

		// The "ServerError" alert type and field are reused here, so an OK on this alert takes the
		// server-error path in AlertOk.
		serverErrorData = AlertController.GetInstance().OpenAlert("ServerError", this, data);
	}

	public virtual void ServerError(bool flag)
	{
		string message = string.Empty;

		// The flag only picks which word table supplies the message, and both choices open the
		// same "ServerError" alert.
		if (flag)
		{
			message = (string)RuntimeServices.Coerce(WordManager.W48[GameModels.user.Language()], typeof(string));
		}
		else
		{
			message = (string)RuntimeServices.Coerce(WordManager.W98[GameModels.user.Language()], typeof(string));
		}

		Hashtable data = new Boo.Lang.Hash
		{
			{
				"message",
				message
			}
		};

		serverErrorData = AlertController.GetInstance().OpenAlert("ServerError", this, data);
	}

	public virtual void GasError()
	{
		Hashtable data = new Boo.Lang.Hash
		{
			{
				"message",
				WordManager.W26[GameModels.user.Language()]
			}
		};

		gasErrorData = AlertController.GetInstance().OpenAlert("GasError", this, data);
	}

	public virtual void PartnerError()
	{
		Hashtable data = new Boo.Lang.Hash
		{
			{
				"message",
				WordManager.W47[GameModels.user.Language()]
			}
		};

		partnerErrorData = AlertController.GetInstance().OpenAlert("PartnerError", this, data);
	}

	public virtual void AlertNo(Hashtable alert)
	{
		// The null check covers answers that arrive before GasError has opened any alert. A
		// matching id closes every open alert.
		if (!(gasErrorData == null) && RuntimeServices.EqualityOperator(gasErrorData["id"], alert["id"]))
		{
			AlertController.GetInstance().CloseAllAlert();
		}
		// This dispatch runs for every No answer. A new bool[1] sends a single false.
		EventDispatcher.dispatchEvent<bool>("MapShieldActiveEvent", new bool[1]);
	}

	public virtual void AlertYes(Hashtable alert)
	{
		if (!(gasErrorData == null) && RuntimeServices.EqualityOperator(gasErrorData["id"], alert["id"]))
		{
			// Closes only the gas alert, switches the gas/cash display on and opens the gas store.
			AlertController.GetInstance().CloseAlert();
			CommonGUIController.GasCashSwitch(true);
			gasCashController.GasStoreButtonTap();
		}
	}

	public virtual void AlertOk(Hashtable alert)
	{
		if (!(serverErrorData == null) && RuntimeServices.EqualityOperator(serverErrorData["id"], alert["id"]))
		{
			AlertController.GetInstance().CloseAlert();
			EventDispatcher.dispatchEvent<bool>("MapShieldActiveEvent", new bool[1]);
			EventDispatcher.dispatchEvent<string>("MapTopEvent", new string[1] { "SHIPPING" });
		}
		// This is a separate check from the one above, and a matching partner alert closes all
		// alerts.
		if (!(partnerErrorData == null) && RuntimeServices.EqualityOperator(partnerErrorData["id"], alert["id"]))
		{
			AlertController.GetInstance().CloseAllAlert();
		}
	}

	public virtual void Main()
	{
	}
}
