/*
 * Runs the confirm and error alerts around opening and using gifts. UnlockCash and UseCoin keep
 * the gift's hash in one shared field and open a caution alert. AlertYes, AlertNo and AlertOk
 * compare the answered alert's id with each stored alert, using object.Equals so boxed ids compare
 * by value. A confirmed use broadcasts GiftItemDecideEvent with the hash, and a paid unlock
 * broadcasts GiftUpdate.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class GiftAlertController : MonoBehaviour {
	[HideInInspector]
	public int coin;
	[HideInInspector]
	public int cash;
	/// <summary>
	/// Holds the gift from the latest UnlockCash or UseCoin call; AlertYes reads it, so a second
	/// request made before the first is answered replaces it.
	/// </summary>
	private Hashtable hash;
	private Hashtable unlockCashCautionData;
	private Hashtable unlockCashErrorData;
	private Hashtable coinCautionData;
	private Hashtable coinErrorData;
	private Hashtable cashErrorData;
	private GasCashController gasCashController;
	
	public GiftAlertController () {}
	
	public virtual void Awake () {
		this.gasCashController = GasCashController.GetInstance();
	}
	
	public virtual void UnlockCash ( Hashtable hash ) {
		this.hash = hash;
		this.cash = System.Convert.ToInt32(hash["cash_to_open"]);
		Hashtable unlockCashData = new Hashtable();
			unlockCashData.Add( "message", WordManager.W85[GameModels.user.Language()] );
			unlockCashData.Add( "cash", this.cash );
		this.unlockCashCautionData = AlertController.GetInstance().OpenAlert( "CashCaution", this, unlockCashData );
	}
	
	public virtual void UseCoin ( Hashtable hash ) {
		this.hash = hash;
		this.coin = System.Convert.ToInt32(hash["coin"]);
		bool isOpened = System.Convert.ToBoolean(hash["is_opened"]);
		// A free gift skips the alert: an opened gift is decided at once, and an unopened one is
		// opened through the gift model first and decided in its callback.
		if ( this.coin == 0 ) {
			if ( isOpened ) EventDispatcher.dispatchEvent( "GiftItemDecideEvent", hash );
			else GameModels.gift.CallOpen( Convert.ToInt32(hash["id"]), new HashtableCallable(delegate ( Hashtable data ) {
				EventDispatcher.dispatchEvent( "GiftItemDecideEvent", hash );
			}));
		} else {
			Hashtable coinCaData = new Hashtable();
				coinCaData.Add( "message", WordManager.W84[GameModels.user.Language()] );
				coinCaData.Add( "coin", this.coin );
			this.coinCautionData = AlertController.GetInstance().OpenAlert( "CoinCaution", this, coinCaData );
		}
	}
	
	public virtual void CoinError ( Hashtable hash ) {
		Hashtable coinErData = new Hashtable();
			coinErData.Add( "message", WordManager.W27[GameModels.user.Language()] );
		this.coinErrorData = AlertController.GetInstance().OpenAlert( "CoinError", this, coinErData );
	}
	
	/// <summary>
	/// A no on any of the four alerts checked here closes all alerts.
	/// </summary>
	public virtual void AlertNo ( Hashtable alert ) {
		if ( this.unlockCashCautionData != null && object.Equals( this.unlockCashCautionData["id"], alert["id"] ) ) {
			AlertController.GetInstance().CloseAllAlert();
		}
		if ( this.unlockCashErrorData != null && object.Equals( this.unlockCashErrorData["id"], alert["id"] ) ) {
			AlertController.GetInstance().CloseAllAlert();
		}
		if ( this.cashErrorData != null && object.Equals( this.cashErrorData["id"], alert["id"] ) ) {
			AlertController.GetInstance().CloseAllAlert();
		}
		if ( this.coinCautionData != null && object.Equals( this.coinCautionData["id"], alert["id"] ) ) {
			AlertController.GetInstance().CloseAllAlert();
		}
	}
	
	public virtual void AlertYes ( Hashtable alert ) {
		if ( this.unlockCashCautionData != null && object.Equals( this.unlockCashCautionData["id"], alert["id"] ) ) {
			// Cash is checked against cash_to_open. If there is enough, the gift is opened and
			// CloseAlert, not CloseAllAlert, runs before GiftUpdate; otherwise a CashError alert
			// opens over the caution.
			if ( GameModels.user.CheckCash( Convert.ToInt32(this.hash["cash_to_open"]) ) ) {
				GameModels.gift.CallOpen( System.Convert.ToInt32(this.hash["id"]), new HashtableCallable(delegate ( Hashtable data ) {
					AlertController.GetInstance().CloseAlert();
					EventDispatcher.dispatchEvent( "GiftUpdate", this.hash );
				}));
			} else {
				Hashtable cashError = new Hashtable();
					cashError.Add( "message", WordManager.W28[GameModels.user.Language()] );
				this.unlockCashErrorData = AlertController.GetInstance().OpenAlert( "CashError", this, cashError );
			}
		}
		// A yes on the cash error closes all alerts and opens the cash store.
		if ( this.unlockCashErrorData != null && object.Equals( this.unlockCashErrorData["id"], alert["id"] ) ) {
			AlertController.GetInstance().CloseAllAlert();
			this.gasCashController.CashStoreButtonTap();
		}
		if ( this.cashErrorData != null && object.Equals( this.cashErrorData["id"], alert["id"] ) ) {
			AlertController.GetInstance().CloseAllAlert();
			this.gasCashController.CashStoreButtonTap();
		}
		if ( this.coinCautionData != null && object.Equals( this.coinCautionData["id"], alert["id"] ) ) {
			// With too few coins the caution stays open and a CoinError alert is added; its OK
			// closes all alerts through AlertOk.
			if ( this.coin == 0 || GameModels.user.CheckCoin( this.coin ) ) {
				AlertController.GetInstance().CloseAllAlert();
				EventDispatcher.dispatchEvent( "GiftItemDecideEvent", this.hash );
			} else {
				this.CoinError( this.hash );
			}
		}
	}
	
	public virtual void AlertOk ( Hashtable alert ) {
		if ( this.coinErrorData != null && object.Equals( this.coinErrorData["id"], alert["id"] ) ) {
			AlertController.GetInstance().CloseAllAlert();
		}
	}
		
	public virtual void Main () {}
}
