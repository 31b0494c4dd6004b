/*
 * Reads the level-up and reward fields common to server replies and writes the changed totals into
 * the shared user model. Every integer defaults to -1 when absent, which AcceptUserModel's
 * greater-than-zero guards treat as nothing to apply.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class LevelUpResponse {
	public int reward_exp;
	public int exp;
	public int reward_coin;
	public int coin;
	public int reward_credit;
	public int credit;
	public int level;
	public int next_level_exp;
	public int max_gas;
	public int gas;
	public int[] open_vehicle_ids;

	public LevelUpResponse(Hashtable data) {
		reward_exp = JSonUtil.GetIntValue(data, "reward_exp", -1);
		exp = JSonUtil.GetIntValue(data, "exp", -1);
		reward_coin = JSonUtil.GetIntValue(data, "reward_coin", -1);
		coin = JSonUtil.GetIntValue(data, "coin", -1);
		reward_credit = JSonUtil.GetIntValue(data, "reward_credit", -1);
		credit = JSonUtil.GetIntValue(data, "credit", -1);
		level = JSonUtil.GetIntValue(data, "level", -1);
		next_level_exp = JSonUtil.GetIntValue(data, "next_level_exp", -1);
		max_gas = JSonUtil.GetIntValue(data, "max_gas", -1);
		gas = JSonUtil.GetIntValue(data, "gas", -1);
		
		// open_vehicle_ids stays null when the key is absent.
		ArrayList list = JSonUtil.GetValue<ArrayList>(data, "open_vehicle_ids", null);
		if(list != null) {
			open_vehicle_ids = JSonUtil.ArrayListToIntArr(list);
		}
	}
	
	virtual public void AcceptUserModel() {
		UserDataModel user = GameModels.user;
		// Each total is written only when its reward is positive, so a reply with reward_coin 0
		// leaves coin alone even if coin is present.
		if(reward_exp > 0) user.Exp(exp);
		if(reward_coin > 0) user.Coin(coin);
		if(reward_credit > 0) user.Credit(credit);
		if(level > 0) user.LevelUp(level, next_level_exp, max_gas, gas);
		else if(gas > 0) user.Gas(gas);
	}
}
