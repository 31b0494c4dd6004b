/*
 * Asks the user to confirm finishing a partner quest for cash, then handles the answer by matching
 * the alert id stored from OpenAlert. With enough cash, Yes closes the alert and dispatches
 * MapPartnerDetailAlertEvent with "Finish". Otherwise a CashError alert opens, and its Yes leads
 * to the cash store.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class MapPartnerDetailAlertController : MonoBehaviour
{
	private QuestModel.Quest quest;
	private Hashtable cashErrorData;
	private Hashtable cashCautionData;
	private GasCashController gasCashController;
	private int cash;
	
	public virtual void Awake()
	{
		gasCashController = GasCashController.GetInstance();
	}
	public virtual void Finish(QuestModel.Quest quest)
	{
		this.quest = quest;
		// Only the first cargo task is priced. An empty cargoes_task list throws here.
		int rest = quest.cargoes_task[0].rest;
		// The price is bouquet_price times the remaining count; for example, 10 × 3 gives 30. The
		// checked multiply throws OverflowException instead of wrapping.
		cash = checked(GameModels.master.bouquet_price * rest);
		cashCautionData = AlertController.GetInstance().OpenAlert("CashCaution", this, new Hash{{"message", WordManager.W61[GameModels.user.Language()]}, {"cash", cash}});
	}
	public virtual void AlertNo(Hashtable alert)
	{
		if(!RuntimeServices.EqualityOperator(cashErrorData, null) && RuntimeServices.EqualityOperator(cashErrorData["id"], alert["id"]))
		{
			AlertController.GetInstance().CloseAllAlert();
		}
	
		if(!RuntimeServices.EqualityOperator(cashCautionData, null) && RuntimeServices.EqualityOperator(cashCautionData["id"], alert["id"]))
		{
			AlertController.GetInstance().CloseAllAlert();
		}
		
	}
	public virtual void AlertYes(Hashtable alert)
	{
		if(!RuntimeServices.EqualityOperator(cashErrorData, null) && RuntimeServices.EqualityOperator(cashErrorData["id"], alert["id"]))
		{
			AlertController.GetInstance().CloseAllAlert();
			gasCashController.CashStoreButtonTap();
		}
		
		// Checked after the CashError branch, so a CashError opened here is not handled until the
		// next answer arrives.
		if(!RuntimeServices.EqualityOperator(cashCautionData, null) && RuntimeServices.EqualityOperator(cashCautionData["id"], alert["id"]))
		{
			if(GameModels.user.CheckCash(cash))
			{
				AlertController.GetInstance().CloseAlert();
				EventDispatcher.dispatchEvent<string>("MapPartnerDetailAlertEvent", "Finish");
			}
			else
			{
				cashErrorData = AlertController.GetInstance().OpenAlert("CashError", this, new Hash{{"message", WordManager.W28[GameModels.user.Language()]}});
			}
		}
	}
	public virtual void AlertOk(Hashtable alert)
	{
	}
	public virtual void Main()
	{
	}
}
