/*
 * Looks up the active quest matching a shipping's quest_id. It requests the active quest list,
 * takes the first entry whose id matches, and calls the callback with it, or with null when none
 * matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ShippingToQuest
{
  /** アクティブ取得 ***/
  public static void GetActiveQuest(ShippingModel.Shipping shipping, Boo.Lang.ICallable callback){
  	Action<List<QuestModel.ActiveQuest>> successCallback = delegate(List<QuestModel.ActiveQuest> quests) {
  		QuestModel.ActiveQuest activeQuestData = null;
  		foreach(QuestModel.ActiveQuest _activeQuestData in quests){
  			if(_activeQuestData.id == shipping.quest_id) {
  				activeQuestData = _activeQuestData;
  				break;
  			}
  		}
  		callback.Call(new object[]{activeQuestData});
  	};
  	GameModels.quest.CallActive(new CallableAction<List<QuestModel.ActiveQuest>>(successCallback));
  }
	
	public void Main(){}
}
