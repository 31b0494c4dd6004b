/*
 * Opens alerts about one shipping (server error, retire caution, speed-up cash caution) and routes
 * the user's answers back. An answer is matched by comparing the alert's "id" with the id in the
 * table that OpenAlert returned. Each opener stores the shipping for the later server calls. The
 * speed-up price is computed when the alert opens and checked again on Yes; a shortfall opens a
 * cash error whose Yes leads to the cash store.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class MapDetailAlertController : MonoBehaviour
{
	private ShippingModel.Shipping shipping;
	/// <summary>
	/// These tables stay null until their alert first opens and are not cleared afterward, so
	/// matching relies only on the id.
	/// </summary>
	private Hashtable serverErrorData;
	private Hashtable cashErrorData;
	private Hashtable cautionData;
	private Hashtable cashCautionData;
	private GasCashController gasCashController;
    private int cash;
	
	public virtual void Awake()
	{
		gasCashController = GasCashController.GetInstance();
	}
	public virtual void Transferred(ShippingModel.Shipping shipping)
	{
		this.shipping = shipping;
		serverErrorData = AlertController.GetInstance().OpenAlert("ServerError", this, new Hash{{"message", WordManager.W93[GameModels.user.Language()]}});
	}
	public virtual void Retire(ShippingModel.Shipping shipping)
	{
		this.shipping = shipping;
		cautionData = AlertController.GetInstance().OpenAlert("Caution", this, new Hash{{"message", WordManager.W5[GameModels.user.Language()]}});
	}
	public virtual void Speedup(ShippingModel.Shipping shipping)
	{
		this.shipping = shipping;
		// The price is the remaining time from GetLastTime, converted by DateUtil.ToHours with
		// rounding up. AlertYes checks this same value.
		cash = DateUtil.ToHours(checked((int) shipping.GetLastTime()), "ceil");
		cashCautionData = AlertController.GetInstance().OpenAlert("CashCaution", this, new Hash{{"message", WordManager.W4[GameModels.user.Language()]}, {"cash", cash}});
	}
	public virtual void AlertNo(Hashtable alert)
	{
		// These checks are separate ifs, not else-ifs, so a single answer is tested against every
		// stored alert.
		if(!RuntimeServices.EqualityOperator(cautionData, null) && RuntimeServices.EqualityOperator(cautionData["id"], alert["id"]))
		{
			AlertController.GetInstance().CloseAllAlert();
		}
		if(!RuntimeServices.EqualityOperator(cashCautionData, null) && RuntimeServices.EqualityOperator(cashCautionData["id"], alert["id"]))
		{
			TutorialController.ShippingContinueState("8");
			AlertController.GetInstance().CloseAllAlert();
		}
		if(!RuntimeServices.EqualityOperator(cashErrorData, null) && RuntimeServices.EqualityOperator(cashErrorData["id"], alert["id"]))
		{
			TutorialController.ShippingContinueState("8");
			AlertController.GetInstance().CloseAllAlert();
		}
	}
	public virtual void AlertYes(Hashtable alert)
	{
		if(!RuntimeServices.EqualityOperator(cautionData, null) && RuntimeServices.EqualityOperator(cautionData["id"], alert["id"]))
		{
			AlertController.GetInstance().CloseAlert();
			// The abort callback does not check the reply's status before dispatching the retire
			// event.
			GameModels.shipping.CallAbort(shipping.id, new HashtableCallable(delegate(Hashtable data)
			{
				EventDispatcher.dispatchEvent("MapDetailAlertRetireEvent", shipping);
			}));
		}
		if(!RuntimeServices.EqualityOperator(cashCautionData, null) && RuntimeServices.EqualityOperator(cashCautionData["id"], alert["id"]))
		{
			// Without enough cash, the tutorial is emptied and a CashError alert opens instead of
			// the boost call.
			if(GameModels.user.CheckCash(cash))
			{
				AlertController.GetInstance().CloseAlert();
				GameModels.shipping.CallBoost(shipping.id, new HashtableCallable(delegate(Hashtable data)
				{
					TutorialController.ShippingContinueState("9b");
					EventDispatcher.dispatchEvent("MapDetailAlertSpeedupEvent", shipping);
				}));
			}
			else
			{
				TutorialController.EmptyState();
				cashErrorData = AlertController.GetInstance().OpenAlert("CashError", this, new Hash{{"message", WordManager.W28[GameModels.user.Language()]}});
			}
		}
		// This check runs after the caution branch, so a CashError opened just above is compared
		// against the current answer's id.
		if(!RuntimeServices.EqualityOperator(cashErrorData, null) && RuntimeServices.EqualityOperator(cashErrorData["id"], alert["id"]))
		{
			AlertController.GetInstance().CloseAllAlert();
			TutorialController.EmptyState();
			gasCashController.CashStoreButtonTap();
		}
	}
	public virtual void AlertOk(Hashtable alert)
	{
		if(!RuntimeServices.EqualityOperator(serverErrorData, null) && RuntimeServices.EqualityOperator(serverErrorData["id"], alert["id"]))
		{
			AlertController.GetInstance().CloseAllAlert();
		}
	}
	public virtual void Main()
	{
	}
}
