/*
 * Wraps the server's partner endpoints and turns their JSON Hashtable replies into Partner
 * objects, lists, or raw data handed to an ICallable. Each request goes through the inherited
 * CallApi or CallCacheOrApi; every reply handler first switches LoadingShield off and then runs
 * CheckStatus. On success most handlers pass parsed values to the callback, and on failure they
 * pass the raw reply, so callers must check the type of args[0]. The partner-map methods chain a
 * profile fetch with a shipping fetch and store the partner in the shared GameModels.partner_user,
 * which DestroyPartnerMap clears. The CallAll* methods call themselves page by page, collecting
 * results into one list they share across calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ICallable = Boo.Lang.ICallable;
using Hash = Boo.Lang.Hash;

[System.Serializable]
public class PartnerModel : ServerModel
{
    /// <summary>
    /// Partner record built from one JSON object. Integer fields missing from the reply default to
    /// -1 and image defaults to "0", so a value of -1 means the server did not send it.
    /// </summary>
    [System.Serializable]
    public class Partner
    {
        public string id;
        public string name;
        public string image;
        public int level;
        public int credit;
        public int remaining_cheer_count;
        public int[] opened_areas;
        public bool online;

        public Partner() {}

        public Partner(Hashtable data)
        {
            id = JSonUtil.GetValue<string>(data, "id");
            name = JSonUtil.GetValue<string>(data, "name");
            image = JSonUtil.GetValue<string>(data, "image", "0");
            credit = JSonUtil.GetIntValue(data, "credit", -1);
            level = JSonUtil.GetIntValue(data, "level", -1);
            remaining_cheer_count = JSonUtil.GetIntValue(data, "remaining_cheer_count", -1);
            // A missing opened_areas key is read as an empty ArrayList before conversion, so the
            // conversion never gets null from this line.
            ArrayList opened_areasArr = JSonUtil.GetValue<ArrayList>(data, "opened_areas", new ArrayList());
            opened_areas = JSonUtil.ArrayListToIntArr(opened_areasArr);
            opened_areasArr = null;
        }
        public override string ToString() { return "[Partner] id:" + id + " name:" + name + " image:" + image + " level:" + level + " credit:" + credit; }
    }

    /// <summary>
    /// Partner entry from the quest and gift list endpoints, which also carry an is_available flag
    /// read from the same Hashtable after the base fields.
    /// </summary>
    [System.Serializable]
    public class HelpablePartner : Partner
    {
        public bool is_available;
        public HelpablePartner(Hashtable data) : base(data)
        {
            is_available = JSonUtil.GetValue<bool>(data, "is_available");
        }
    }

    /// <summary>
    /// Adapts a typed Action&lt;T&gt; to Boo's ICallable so lambdas can be passed where this model
    /// and ShippingModel expect an ICallable.
    /// </summary>
    private class CallableAction<T> : ICallable
    {
        private readonly Action<T> action;

        public CallableAction(Action<T> action)
        {
            this.action = action;
        }

        /// <summary>
        /// Only args[0] is used and it is cast to T, so a caller passing a value of another type
        /// gets an InvalidCastException; with T as object any value passes.
        /// </summary>
        public object Call(object[] args)
        {
            action((T)args[0]);
            return null;
        }
    }

    public PartnerModel() { }

    /// <summary>
    /// Loads a partner's data into GameModels.partner_user and picks the area to show, then calls
    /// back with no arguments. partner_user is cleared first, so it stays null if the profile
    /// request fails; in that case the callback is never called.
    /// </summary>
    public virtual void MakePartnerMap(PartnerModel.Partner partner, ICallable callback)
    {
        DestroyPartnerMap();

        UserDataModel _partnerUser = new UserDataModel();

        // The partner's profile is fetched first, and their shipments are requested only after it
        // arrives, because the area lookup reads GameModels.partner_user, which is set inside this
        // callback.
        // A failed request hands over the raw response instead of a Partner; then no map is made.
        CallGet(partner.id, new CallableAction<object>((res) => {
            Partner profile = res as Partner;
            if (profile == null) return;
            _partnerUser.UserId(profile.id);
            _partnerUser.Name(profile.name);
            _partnerUser.Image(profile.image);
            _partnerUser.Level(profile.level);
            _partnerUser.Credit(profile.credit);
            // The player's cheer count is set from the partner's remaining count. With a daily
            // maximum of 5 and 2 remaining it becomes 3; a missing remaining_cheer_count (-1)
            // gives the maximum plus one.
            GameModels.user.CheerCount(Globals.MaxCheerEachDay - profile.remaining_cheer_count);
            _partnerUser.OpenedAreas(profile.opened_areas);

            Debug.LogWarning("CheerCount:" + GameModels.user.CheerCount());

            GameModels.partner_user = _partnerUser;
            // The reply data is not read here. The area comes from the partner user's shippings,
            // and the area with the most shipments is made current before the callback fires.
            GameModels.shipping.CallPartnerList(profile.id, new CallableAction<Hashtable>((_data) => {
                int areaId = GetShippingAreaID(GameModels.partner_user.Shippings());
                AreaDataModel.SetAreaID(areaId);

                callback.Call(new object[0]);
            }));
        }));
    }

    /// <summary>
    /// Same two-step load as MakePartnerMap, but it starts from a bare id instead of a Partner
    /// object. It leaves partner_user null and skips the callback when the profile request fails.
    /// </summary>
    public virtual void MakePartnerMapFromId(string partnerId, ICallable callback)
    {
        DestroyPartnerMap();

        UserDataModel _partnerUser = new UserDataModel();

        CallGet(partnerId, new CallableAction<object>((res) => {
            Partner partner = res as Partner;
            if (partner == null) return;
            _partnerUser.UserId(partner.id);
            _partnerUser.Name(partner.name);
            _partnerUser.Image(partner.image);
            _partnerUser.Level(partner.level);
            _partnerUser.Credit(partner.credit);
            GameModels.user.CheerCount(Globals.MaxCheerEachDay - partner.remaining_cheer_count);
            _partnerUser.OpenedAreas(partner.opened_areas);

            Debug.LogWarning("CheerCount:" + GameModels.user.CheerCount());

            GameModels.partner_user = _partnerUser;
            GameModels.shipping.CallPartnerList(partner.id, new CallableAction<Hashtable>((_data) => {
                int areaId = GetShippingAreaID(GameModels.partner_user.Shippings());
                AreaDataModel.SetAreaID(areaId);

                callback.Call(new object[0]);
            }));
        }));
    }

    /// <summary>
    /// Returns the destination area that appears most often among the shippings. For destinations
    /// 3, 5, 3 the counts are {3:2, 5:1}, so 3 is returned. An empty dictionary returns 99.
    /// </summary>
    public virtual int GetShippingAreaID(Dictionary<string, ShippingModel.Shipping> shippings)
	{
		Dictionary<int, int> dic = new Dictionary<int, int>();
		int area = 0;
		// Values are cast one by one from object, so any value that is not a
		// ShippingModel.Shipping throws here.
		foreach (object _wp in shippings.Values) {
			ShippingModel.Shipping wp = ((ShippingModel.Shipping)_wp);
			area = wp.to.area;
			
			if (dic.ContainsKey(area))
				dic[area] = dic[area] + 1;
			else
				dic.Add(area, 1);
		}
		
		int maxShippingIdx = 99;
		int maxShippingCount = 0;

        foreach (int areaKey in dic.Keys)
        {
            // The comparison is strict, so on a tie the area met first while enumerating the keys
            // is kept.
            if (maxShippingCount < dic[areaKey])
            {
                maxShippingIdx = areaKey;
                maxShippingCount = dic[areaKey];
            }
        }

        return maxShippingIdx;
	}

	public virtual void DestroyPartnerMap()
	{
		GameModels.partner_user = null;
	}

    /// <summary>
    /// On success the local partner count is raised by one. The callback always gets the raw reply,
    /// whether or not the request succeeded.
    /// </summary>
    public virtual void CallAccept(string offer_id, ICallable callback)
    {
        CallApi("partner/accept", new Hash { { "offer", offer_id } }, (data) =>
        {
            LoadingShield.Off();
            if (CheckStatus(data))
            {
                int cnt = GameModels.user.Partners();
                GameModels.user.Partners(++cnt);
            }
            callback.Call(new object[] { data });
        });
    }

    /// <summary>
    /// The callback gets a bool on success and the raw Hashtable on failure, so the receiver must
    /// test args[0]'s type.
    /// </summary>
    public virtual void CallCanSendGift(string partner_id, ICallable callback)
    {
        CallApi("partner/can_send_gift", new Hash { { "partner", partner_id } }, (data) =>
        {
            LoadingShield.Off();
            if (CheckStatus(data))
            {
                bool can_send = JSonUtil.GetValue<bool>(data, "can_send");
                callback.Call(new object[] { can_send });
            }
            else
                callback.Call(new object[] { data });
        });
    }

    public virtual void CallDelete(string user_id, ICallable callback)
    {
        CallApi("partner/delete", new Hash { { "user", user_id } }, (data) =>
        {
            LoadingShield.Off();
            bool is_success = CheckStatus(data) ? true : false;
            callback.Call(new object[] { data });
        });
    }

    public virtual void CallFind(string loginName, ICallable callback)
    {
        CallApi("partner/find", new Hash { { "login", loginName } }, (data) =>
        {
            LoadingShield.Off();
            bool is_success = CheckStatus(data) ? true : false;
            callback.Call(new object[] { data });
        });
    }

    /// <summary>
    /// Fetches one partner's profile. On success the callback gets a parsed Partner and on failure
    /// the raw reply, which the map methods tell apart with an "as Partner" test.
    /// </summary>
    public virtual void CallGet(string partner_id, ICallable callback)
    {
        string nodeName = "partner/get";

        Hash reqData = new Hash { { "partner", partner_id } };
        CallApi(nodeName, reqData, (data) =>
        {
            LoadingShield.Off();
            if (CheckStatus(data))
            {
                Partner partner = new Partner(data);
                callback.Call(new object[] { partner });
            }
            else
                callback.Call(new object[] { data });
        });
    }

    /// <summary>
    /// The callback runs only when the status check passes; a failed reply produces no callback at
    /// all.
    /// </summary>
    public virtual void CallInbox(ICallable callback)
    {
        CallCacheOrApi("partner/inbox", null, (data) =>
        {
            LoadingShield.Off();
            if (CheckStatus(data))
                callback.Call(new object[] { data });
        });
    }

    /// <summary>
    /// Requests one page of partners. On success the callback gets the server's total count and
    /// that page's parsed list; on failure it gets only the raw reply.
    /// </summary>
    public virtual void CallList(int count, int page, ICallable callback)
    {
        CallApi("partner/list", new Hash { { "count", count }, { "page", page } }, (data) =>
        {
            LoadingShield.Off();
            if (CheckStatus(data))
            {
                int _count = JSonUtil.GetIntValue(data, "count");
                // partnersJson is used without a null check, so a successful reply must contain a
                // "partners" array.
                ArrayList partnersJson = data["partners"] as ArrayList;
                List<Partner> partners = new List<Partner>();
                for (int i = 0; i < partnersJson.Count; i++)
                    partners.Add(new Partner(partnersJson[i] as Hashtable));
                callback.Call(new object[] { _count, partners });
            }
            else
                callback.Call(new object[] { data });
        });
    }

    /// <summary>
    /// Fetches every partner by calling itself once per page of up to 999, adding each page to
    /// allList. The count argument is the number collected before this page and is not sent to the
    /// server. With a server total of 1500, pages of 999 and 501 bring count to 1500, and then the
    /// callback gets (1500, allList).
    /// </summary>
    public virtual void CallAllList(int count, int page, List<Partner> allList, ICallable callback)
    {
        CallApi("partner/list", new Hash { { "count", 999 }, { "page", page } }, (data) =>
        {
            LoadingShield.Off();
            if (CheckStatus(data))
            {
                int _count = JSonUtil.GetIntValue(data, "count");
                ArrayList partnersJson = data["partners"] as ArrayList;
                count = count + partnersJson.Count;
                // Paging stops when the running total reaches the server's total or a page comes
                // back empty.
                if (count < _count && partnersJson.Count > 0)
                {
                    page++;
                    for (int i = 0; i < partnersJson.Count; i++)
                        allList.Add(new Partner(partnersJson[i] as Hashtable));
                    CallAllList(count, page, allList, callback);
                }
                else
                {
                    for (int i = 0; i < partnersJson.Count; i++)
                        allList.Add(new Partner(partnersJson[i] as Hashtable));
                    callback.Call(new object[] { _count, allList });
                }
            }
            else
                callback.Call(new object[] { data });
        });
    }

    public virtual void CallListByQuest(int quest_id, int limit, int page, ICallable callback)
    {
        CallApi("partner/list_by_quest", new Hash { { "quest", quest_id }, { "limit", limit }, { "page", page } }, (data) =>
        {
            LoadingShield.Off();
            if (CheckStatus(data))
            {
                int _count = JSonUtil.GetIntValue(data, "count");
                ArrayList partnersJson = data["partners"] as ArrayList;
                List<HelpablePartner> partners = new List<HelpablePartner>();
                for (int i = 0; i < partnersJson.Count; i++)
                    partners.Add(new HelpablePartner(partnersJson[i] as Hashtable));
                callback.Call(new object[] { _count, partners });
            }
            else
                callback.Call(new object[] { data });
        });
    }

    /// <summary>
    /// Quest version of CallAllList. It pages through list_by_quest with a limit of 999, collects
    /// HelpablePartner entries into allList, and carries quest_id through each recursive call.
    /// </summary>
    public virtual void CallAllListByQuest(int quest_id, int count, int page, List<HelpablePartner> allList, ICallable callback)
    {
        CallApi("partner/list_by_quest", new Hash { { "quest", quest_id }, { "limit", 999 }, { "page", page } }, (data) =>
        {
            LoadingShield.Off();
            if (CheckStatus(data))
            {
                int _count = JSonUtil.GetIntValue(data, "count");
                ArrayList partnersJson = data["partners"] as ArrayList;
                count = count + partnersJson.Count;
                if (count < _count && partnersJson.Count > 0)
                {
                    page++;
                    for (int i = 0; i < partnersJson.Count; i++)
                        allList.Add(new HelpablePartner(partnersJson[i] as Hashtable));
                    CallAllListByQuest(quest_id, count, page, allList, callback);
                }
                else
                {
                    for (int i = 0; i < partnersJson.Count; i++)
                        allList.Add(new HelpablePartner(partnersJson[i] as Hashtable));
                    callback.Call(new object[] { _count, allList });
                }
            }
            else
                callback.Call(new object[] { data });
        });
    }

    /// <summary>
    /// Requests one page of partners from list_by_gift. The callback gets (count, page list) on
    /// success and the raw reply on failure.
    /// </summary>
    public virtual void CallListByGift(int limit, int page, ICallable callback)
    {
        CallApi("partner/list_by_gift", new Hash { { "limit", limit }, { "page", page } }, (data) =>
        {
            LoadingShield.Off();
            if (CheckStatus(data))
            {
                int _count = JSonUtil.GetIntValue(data, "count");
                ArrayList partnersJson = data["partners"] as ArrayList;
                List<HelpablePartner> partners = new List<HelpablePartner>();
                for (int i = 0; i < partnersJson.Count; i++)
                    partners.Add(new HelpablePartner(partnersJson[i] as Hashtable));
                callback.Call(new object[] { _count, partners });
            }
            else
                callback.Call(new object[] { data });
        });
    }

    /// <summary>
    /// Gift version of the paging collector. It stops when the collected total reaches the server
    /// count or a page comes back empty, then calls back with (server count, allList).
    /// </summary>
    public virtual void CallAllListByGift(int count, int page, List<HelpablePartner> allList, ICallable callback)
    {
        CallApi("partner/list_by_gift", new Hash { { "limit", 999 }, { "page", page } }, (data) =>
        {
            LoadingShield.Off();
            if (CheckStatus(data))
            {
                int _count = JSonUtil.GetIntValue(data, "count");
                ArrayList partnersJson = data["partners"] as ArrayList;
                count = count + partnersJson.Count;
                if (count < _count && partnersJson.Count > 0)
                {
                    page++;
                    for (int i = 0; i < partnersJson.Count; i++)
                        allList.Add(new HelpablePartner(partnersJson[i] as Hashtable));
                    CallAllListByGift(count, page, allList, callback);
                }
                else
                {
                    for (int i = 0; i < partnersJson.Count; i++)
                        allList.Add(new HelpablePartner(partnersJson[i] as Hashtable));
                    callback.Call(new object[] { _count, allList });
                }
            }
            else
                callback.Call(new object[] { data });
        });
    }

    /// <summary>
    /// Sends a partner offer to a user. The callback gets the raw reply in both the success and the
    /// failure branch.
    /// </summary>
    public virtual void CallOffer(string user_id, ICallable callback)
    {
        CallApi("partner/offer", new Hash { { "user", user_id } }, (data) =>
        {
            LoadingShield.Off();
            if (CheckStatus(data))
            {
                string id = data["id"] as string;
                callback.Call(new object[] { data });
            }
            else
                callback.Call(new object[] { data });
        });
    }

    /// <summary>
    /// Rejects an offer by id. The callback always gets the raw reply, whatever the status.
    /// </summary>
    public virtual void CallReject(string offer_id, ICallable callback)
    {
        CallApi("partner/reject", new Hash { { "offer", offer_id } }, (data) =>
        {
            LoadingShield.Off();
            bool is_success = CheckStatus(data) ? true : false;
            callback.Call(new object[] { data });
        });
    }

    /// <summary>
    /// Removes a partner by id. The raw reply goes to the callback whether or not CheckStatus
    /// passes.
    /// </summary>
    public virtual void CallRemove(string partner_id, ICallable callback)
    {
        CallApi("partner/remove", new Hash { { "partner", partner_id } }, (data) =>
        {
            LoadingShield.Off();
            bool is_success = CheckStatus(data) ? true : false;
            callback.Call(new object[] { data });
        });
    }

    /// <summary>
    /// Like CallInbox, it calls back only on a passing status and goes through CallCacheOrApi with
    /// no request data.
    /// </summary>
    public virtual void CallSent(ICallable callback)
    {
        CallCacheOrApi("partner/sent", null, (data) =>
        {
            LoadingShield.Off();
            if (CheckStatus(data))
                callback.Call(new object[] { data });
        });
    }

    public virtual void Main()
    {

    }
}
