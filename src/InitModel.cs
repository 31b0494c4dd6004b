/*
 * Runs the startup init request and, on success, writes its reply into the shared models: master
 * prices and bonuses, the user's counters, notifications and shippings. The callback gets the raw
 * reply either way, and LoadingShield is switched off only after the callback returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InitModel : ServerModel {
	
	public InitModel() {}
	
	public virtual void CallInit(Boo.Lang.ICallable callback){
		CallApi("init", null, (Hashtable data) => {
			if(CheckStatus(data)) {
				this.initMasterData(data);
				callback.Call(new object[]{ data });
			} else {
				Debug.LogWarning("init faild"); 
				callback.Call(new object[]{ data });
			}
			LoadingShield.Off();
		});
	}
	
	private void initMasterData(Hashtable data) {
		var master = GameModels.master;
		master.bouquet_price = JSonUtil.GetIntValue(data, "bouquet_price");
		ArrayList city_bonus1 = data["city_level_bonuses"] as ArrayList;
		master.city_level_bonuses = city_bonus1.ToArray(typeof(double)) as double[];
		
		var user = GameModels.user;
		user.Exp( JSonUtil.GetIntValue(data, "exp"));
		user.Coin( JSonUtil.GetIntValue(data, "coin"));
		user.Cash( JSonUtil.GetIntValue(data, "cash"));
		user.Level( JSonUtil.GetIntValue(data, "level"));
		user.NextLevelExp( JSonUtil.GetIntValue(data, "next_level_exp"));
		user.CurrLevelExp( JSonUtil.GetIntValue(data, "curr_level_exp"));
		user.Credit( JSonUtil.GetIntValue(data, "credit"));
		user.Partners( JSonUtil.GetIntValue(data, "partners"));
		user.Gas( JSonUtil.GetIntValue(data, "gas"));
		user.MaxGas( JSonUtil.GetIntValue(data, "max_gas"));
		user.HelpTickets( JSonUtil.GetIntValue(data, "help_tickets"));
		user.IsRuined( JSonUtil.GetValue<bool>(data, "is_ruined"));
		user.Image( JSonUtil.GetValue<string>(data, "image"));
		int[] opendA = JSonUtil.ArrayListToIntArr(data["opened_areas"] as ArrayList);
		user.OpenedAreas( opendA );

		ArrayList not_encyclopedia = data["notifications"] as ArrayList;
		ArrayList not_backup = UpdateModel.LoadNotifications();
		// Saved notifications are appended after the server's, so the loop processes server
		// entries first.
		not_encyclopedia.AddRange(not_backup);

		var  nots = new List<UpdateModel.BaseUpdate>();
		for(int i = 0; i < not_encyclopedia.Count; i++) {
			UpdateModel.BaseUpdate up = UpdateModel.Create(not_encyclopedia[i] as Hashtable);

			// A CASH_ADDED entry is kept whatever its show mode and is followed by a
			// NATIVE_CASH_ADDED entry built from its added_cash.
			if( up.type == UpdateModel.Type.CASH_ADDED ) {
				var ca    = (up as UpdateModel.CashAdded);
				var add_n = UpdateModel.NativeCashAdded.Make( ca.added_cash );
				add_n.type = UpdateModel.Type.NATIVE_CASH_ADDED;
				nots.Add(up); nots.Add(add_n);
			}
			else if( up.showMode == UpdateModel.ShowMode.NEWS ) nots.Add(up);
			else if( up.showMode == UpdateModel.ShowMode.INFO ) UIUpdateManager.InfoAdd(up);
				
			// This runs independently of the routing above, so master and title updates apply
			// their model change even when they are also added as news or info.
			switch(up.type) {
				case UpdateModel.Type.MASTER_UPDATE:
				case UpdateModel.Type.TITLE:
					up.ModelUpdate();
					break;
			}
		}

		user.Notifications(nots);
		// The saved list becomes the backup that the next init merges back in.
		UpdateModel.SaveNotifications(nots);

		Hashtable sps  = JSonUtil.GetValue<Hashtable>(data, "shippings");
		var grts = user.Shippings();
		// The dictionary returned by user.Shippings() is emptied and refilled rather than
		// replaced; each hash gets its key injected as id before ShippingModel.Shipping is built.
		grts.Clear();
		foreach(object key in sps.Keys) {
			string id    = key as string;
			Hashtable grt   = JSonUtil.GetValue<Hashtable>(sps, id);
			JSonUtil.AddHash(grt, "id", id);
			var model = new ShippingModel.Shipping(grt);
			grts.Add(model.id, model);
		}
	}
	
	public virtual void Main(){}
}
