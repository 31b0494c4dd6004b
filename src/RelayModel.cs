/*
 * Wraps the relay endpoints: sending an offer to partners, reading the inbox and sent lists,
 * accepting, rejecting or cancelling an offer, and listing and finishing claimable relays. Each
 * Call method posts a Hashtable to CallApi. Its response handler turns off LoadingShield, checks
 * the status and hands results to an ICallable as an object array. The claimable path is ordered:
 * CallClaimable fetches claimables, waits for the active quests, links each claimable to its quest
 * and stores it in the user model's dictionary. CallFinish(string) reads that dictionary by offer
 * id, and OnFinish removes the entry and notifies observers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using Hash = Boo.Lang.Hash;
using ICallable = Boo.Lang.ICallable;

[Serializable]
public class RelayModel : ServerModel
{
/// <summary>
/// One received relay offer parsed from a server table; the nested User holds the sender's id, name
/// and image, read the same way.
/// </summary>
[Serializable]
public class Offer
{
[Serializable]
public class User
{
	public string id;

	public string name;

	public string image;

	public User(Hashtable data)
	{
		id = JSonUtil.GetValue<string>(data, "id");
		name = JSonUtil.GetValue<string>(data, "name");
		image = JSonUtil.GetValue<string>(data, "image");
	}
}

	public string id;

	public User user;

	/// <summary>
	/// Read as a double from the offer table; no conversion to a date happens here.
	/// </summary>
	public double offered_at;

	public int reward_exp;

	public int reward_credit;

	public Offer(Hashtable data)
	{
		id = JSonUtil.GetValue<string>(data, "id");
		user = new User(JSonUtil.GetValue<Hashtable>(data, "user"));
		offered_at = JSonUtil.GetValue<double>(data, "offered_at");
		reward_exp = JSonUtil.GetIntValue(data, "reward_exp");
		reward_credit = JSonUtil.GetIntValue(data, "reward_credit");
		data = null;
	}
	
	/// <summary>
	/// Joins the id, the sender's name and both rewards into one debug string, e.g. "[Offer] id:7
	/// user:x exp:10 credit:20".
	/// </summary>
	public override string ToString()
	{
		return RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("[Offer] id:", id), " user:"), user.name), " exp:"), reward_exp), " credit:"), reward_credit);
	}
}


/// <summary>
/// A finished relay waiting to be claimed; quest stays null until updateClaimableOffers finds a
/// matching active quest.
/// </summary>
[Serializable]
public class Claimable
{
	public string id;

	public int to;

	public int quest_id;

	public QuestModel.ActiveQuest quest;

	public Dictionary<int, int> cargoes;

	public Claimable(Hashtable data)
	{				
		id = JSonUtil.GetValue<string>(data, "id");
		// The target and the quest id are read from the nested quest table, not from the offer's
		// top level.
		Hashtable quest = data["quest"] as Hashtable;
		to = JSonUtil.GetIntValue(quest, "to");
		quest_id = JSonUtil.GetIntValue(quest, "id");
		cargoes = QuestModel.MakeCargoesDict(data["cargoes"] as Hashtable);
	}
}

/// <summary>
/// Adapts a typed Action to the ICallable that QuestModel.CallActive expects; args[0] is cast with
/// as, so anything other than a quest list reaches the action as null.
/// </summary>
class ActiveQuestsCallable : ICallable
{
	Action<List<QuestModel.ActiveQuest>> action;

	public ActiveQuestsCallable(Action<List<QuestModel.ActiveQuest>> action)
	{
		this.action = action;
	}

	public object Call(object[] args)
	{
		action(args[0] as List<QuestModel.ActiveQuest>);
		return null;
	}
}

/// <summary>
/// On success the LevelUpResponse is applied to the user model before the callback, which receives
/// {response, null}; on failure it receives {null, data}, so callers tell the cases apart by which
/// slot is null.
/// </summary>
public virtual void CallAccept(string offer_id, ICallable callback)
{
Hashtable reqData = new Hash();
reqData.Add("offer", offer_id);
CallApi("relay/accept", reqData, delegate(Hashtable data)
{
LoadingShield.Off();
if (CheckStatus(data))
{
LevelUpResponse response = new LevelUpResponse(data);
response.AcceptUserModel();
callback.Call(new object[] { response, null });
}
else
{
callback.Call(new object[] { null, data });
}
});
}

/// <summary>
/// The callback receives the raw response table only when CheckStatus passes.
/// </summary>
public virtual void CallCancel(string offer_id, ICallable callback)
{
Hashtable reqData = new Hash();
reqData.Add("offer", offer_id);
CallApi("relay/cancel", reqData, delegate(Hashtable data)
{
LoadingShield.Off();
if (CheckStatus(data))
{
bool is_success = CheckStatus(data);
callback.Call(new object[] { data });
}
});
}

/// <summary>
/// Parses each offer table into a Claimable and attaches the first active quest whose id equals its
/// quest_id; with no match, quest stays null. It then adds the Claimable to claimableOffers under
/// its id. E.g. quest_id 12 with active quests 8 and 12 links the second.
/// </summary>
List<Claimable> updateClaimableOffers(ArrayList arr, Dictionary<string, Claimable> claimableOffers, List<QuestModel.ActiveQuest> quests)
{
List<Claimable> list = new List<Claimable>();
for (int i = 0; i < arr.Count; i++)
{
Claimable claimable = new Claimable(arr[i] as Hashtable);
for (int j = 0; j < quests.Count; j++)
{
if (claimable.quest_id == quests[j].id)
{
claimable.quest = quests[j];
break;
}
}
list.Add(claimable);
JSonUtil.AddDict<string, Claimable>(claimableOffers, claimable.id, claimable);
}
return list;
}

/// <summary>
/// Chains two requests: the claimable list is processed only after GameModels.quest.CallActive
/// returns the active quests, so each Claimable can be linked to its quest. The callback gets the
/// raw claimable response whether the status passes or fails.
/// </summary>
public virtual void CallClaimable(ICallable callback)
{
CallApi("relay/claimable", null, delegate(Hashtable data)
{
LoadingShield.Off();
if (CheckStatus(data))
{
GameModels.quest.CallActive(new ActiveQuestsCallable(delegate(List<QuestModel.ActiveQuest> quests)
{
// Claimables are stored in the user model's dictionary, which CallFinish(string) later reads by
// offer id.
Dictionary<string, Claimable> claimableOffers = GameModels.user.ClaimableOffers();
ArrayList arr = data["offers"] as ArrayList;
List<Claimable> list = updateClaimableOffers(arr, claimableOffers, quests);
callback.Call(new object[] { data });
}));
}
else
{
callback.Call(new object[] { data });
}
});
}

/// <summary>
/// Looks the offer up in the dictionary filled by CallClaimable; the Dictionary indexer throws
/// KeyNotFoundException for an id that was never stored there.
/// </summary>
public virtual void CallFinish(string offer_id, ICallable callback)
{
Dictionary<string, Claimable> offers = GameModels.user.ClaimableOffers();
Claimable claimable = offers[offer_id];
CallFinish(claimable, callback);
}

/// <summary>
/// On success the callback gets a FinishResponse; on failure it gets the raw table, so it must
/// check the argument's type.
/// </summary>
public virtual void CallFinish(Claimable claimable, ICallable callback)
{
Hashtable reqData = new Hash();
reqData.Add("offer", claimable.id);
CallApi("relay/finish", reqData, delegate(Hashtable data)
{
LoadingShield.Off();
if (CheckStatus(data))
{
FinishResponse response = new FinishResponse(data);
// OnFinish runs before the callback, so the user model and observers are already updated when the
// caller resumes.
OnFinish(response, claimable);
callback.Call(new object[] { response });
}
else
{
callback.Call(new object[] { data });
}
});
}

/// <summary>
/// Applies the response to the user model, drops the claimable from the stored dictionary so a
/// lookup by its id no longer finds it, and notifies observers with the claimable.
/// </summary>
void OnFinish(FinishResponse response, Claimable claimable)
{
response.AcceptUserModel();
GameModels.user.RemoveClaimableOffer(claimable.id);
SendMessageObserver("OnFinish", claimable);
}

/// <summary>
/// Turns each inbox entry into an Offer and passes the list; when the status check fails, no
/// callback is made.
/// </summary>
public virtual void CallInbox(ICallable callback)
{
CallApi("relay/inbox", null, delegate(Hashtable data)
{
LoadingShield.Off();
if (CheckStatus(data))
{
ArrayList ary = data["offers"] as ArrayList;
List<Offer> list = new List<Offer>();
for (int i = 0; i < ary.Count; i++)
{
list.Add(new Offer(ary[i] as Hashtable));
}
callback.Call(new object[] { list });
}
});
}

/// <summary>
/// Sends the quest and the chosen partner list; on success the user's help ticket count is set from
/// the response before the callback runs.
/// </summary>
public virtual void CallOffer(int quest_id, ArrayList partners, ICallable callback)
{
Hashtable reqData = new Hash();
reqData.Add("quest", quest_id);
reqData.Add("partners", partners);
CallApi("relay/offer", reqData, delegate(Hashtable data)
{
LoadingShield.Off();
if (CheckStatus(data))
{
GameModels.user.HelpTickets(JSonUtil.GetIntValue(data, "help_tickets"));
callback.Call(new object[] { data });
}
else
{
callback.Call(new object[] { data });
}
});
}

public virtual void CallReject(string offer_id, ICallable callback)
{
Hashtable reqData = new Hash();
reqData.Add("offer", offer_id);
CallApi("relay/reject", reqData, delegate(Hashtable data)
{
LoadingShield.Off();
if (CheckStatus(data))
{
bool is_success = CheckStatus(data);
callback.Call(new object[] { data });
}
});
}

public virtual void CallSent(ICallable callback)
{
CallApi("relay/sent", null, delegate(Hashtable data)
{
LoadingShield.Off();
if (CheckStatus(data))
{
ArrayList ary = data["offers"] as ArrayList;
callback.Call(new object[] { data });
}
});
}
public virtual void Main()
{
}
}
