/*
 * Turns quest data from the server, held as Hashtables, into typed objects, and wraps the quest
 * API calls that list, fetch, select and buy for them. Each Call method posts to a quest endpoint
 * through CallApi and turns off the loading shield. On a good status it builds Quest, ActiveQuest,
 * QuestDetail or BouquetFinishResponse objects, stores some of them on GameModels.user, and hands
 * the result to the callback. Each Quest derives a Task list from its required and carried cargo
 * amounts. IsCompleteShipping checks a shipment against those tasks, finding the quest among the
 * active quests that CallActive stores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

[Serializable]
public class QuestModel : ServerModel {
    [Serializable]
    public enum BonusType {
        COIN,
        DECORATION,
    }

    [Serializable]
    public enum QuestType {
        NORMAL,
        EXPANSION,
        PARTNER
    }

    /// <summary>
    /// One progress row per required cargo id, built by CreateTask. Rest is the amount still owed
    /// and goes negative when more was carried than required.
    /// </summary>
    [Serializable]
    public class Task {
        public int id;
        public int rest;
        public int total;
        public bool finish_flag;
    }

    [Serializable]
    public class Quest {
        public int id;
        public bool is_completed;
        public QuestType type;
        public int to;
        public string name;
        public Dictionary<int, int> cargoes;
        public Dictionary<int, int> carried_cargoes;
        public List<Task> cargoes_task;
        public int reward_coin;
        public int reward_exp;
        public int[] reward_decorations;		// レアなDecorationの報酬
        public ArrayList expansion_rewards;		// EXPANSION引継ぎの報酬

        public SpotModel.CityType city_type;

        /// <summary>
        /// The order of steps matters: both cargo dictionaries must exist before the task list is
        /// built, and the type must be resolved after cargoes is filled.
        /// </summary>
        public Quest(Hashtable data) {
            this.id = data.GetIntValue("id");
            this.is_completed = data.GetValue<bool>("is_completed", false);
            this.to = data.GetIntValue("to");
            this.name = data.GetValue<string>("name");
            // Server keys arrive as strings and are parsed with int.Parse, so a non-numeric key
            // throws. Dictionary.Add also throws if two keys parse to the same int.
            Hashtable c_h = data.GetValue<Hashtable>("cargoes");
            this.cargoes = new Dictionary<int, int>();
            foreach (string str_id in c_h.Keys) {
                this.cargoes.Add(int.Parse(str_id), c_h.GetIntValue(str_id));
            }
            c_h = null;

            Hashtable carried_cargoes_h = data.GetValue<Hashtable>("carried_cargoes");
            this.carried_cargoes = new Dictionary<int, int>();
            foreach (string str_id in carried_cargoes_h.Keys) {
                this.carried_cargoes.Add(int.Parse(str_id), carried_cargoes_h.GetIntValue(str_id));
            }
            carried_cargoes_h = null;

            // One Task for each key in cargoes. Carried ids that the quest does not require get no
            // task.
            cargoes_task = new List<Task>();
            foreach (int k in this.cargoes.Keys)
                cargoes_task.Add(this.CreateTask(k));


            reward_coin = data.GetIntValue("reward_coin");
            reward_exp = data.GetIntValue("reward_exp");
            ArrayList reward_decorations_ins = data.GetValue<ArrayList>("reward_decorations", null);
            if (reward_decorations_ins != null) {
                reward_decorations = JSonUtil.ArrayListToIntArr(reward_decorations_ins);
            }
            else {
                reward_decorations = null;
            }
            this.expansion_rewards = data.GetValue<ArrayList>("expansion_rewards", null);
            // The destination spot id indexes the master spot table, so the spot must already be
            // loaded there.
            this.city_type = GameModels.master.spots[this.to].cityType;
            // Runs last because GetQuestType calls HasBouquet, which reads the filled cargoes
            // dictionary.
            this.type = GetQuestType(data.GetValue<string>("type"));
        }

        private QuestType GetQuestType(string str) {
            // new QuestType() is the zero value, NORMAL, so any string other than "normal" or
            // "expansion" also ends as NORMAL. A bouquet in cargoes then overrides either result
            // to PARTNER, whatever the server sent.
            QuestType type = new QuestType();
            if (str == "normal")
                type = QuestType.NORMAL;
            else if (str == "expansion")
                type = QuestType.EXPANSION;

            if (this.HasBouquet())
                type = QuestType.PARTNER;
            return type;
        }

        private Task CreateTask(int key) {
            Task task = new Task();
            // Example: 10 required and 4 carried gives rest 6, not finished. 12 carried gives rest
            // -2, finished. A cargo id with nothing carried yet gives rest 10.
            int toral_num = cargoes[key];
            int current_num;
            if (carried_cargoes.ContainsKey(key))
                current_num = carried_cargoes[key];
            else
                current_num = 0;

            task.id = key;
            task.rest = toral_num - current_num;            
            task.total = toral_num;
            // Any rest of zero or below counts as done, so over-delivery also finishes the task.
            if (task.rest > 0)
                task.finish_flag = false;
            else
                task.finish_flag = true;
            return task;
        }

        public override string ToString() {
            return "id:" + this.id + " :name" + this.name + " cargoes num:" + this.cargoes.Count + " reward_coin:" + this.reward_coin + " reward_exp:" + this.reward_exp + " task num:" + this.cargoes_task.Count + " city_type:" + this.city_type;
        }

        // クエストにブーケが含まれるかどうか
        public virtual bool HasBouquet() {
            return this.cargoes.ContainsKey(CargoModel.BOUQUET_ID);

        }

        // ブーケクエストかどうか
        public virtual bool IsPartnerQuest() {
            // Same test as HasBouquet: the quest counts as a partner quest only if the bouquet
            // cargo id is among its required cargoes.
            return this.cargoes.ContainsKey(CargoModel.BOUQUET_ID);
        }

        // ブーケ合計配達量
        public virtual int PartnerToralNum() {
            // -1 marks a quest without a bouquet, keeping it apart from a real required amount.
            if (IsPartnerQuest())
                return this.cargoes[CargoModel.BOUQUET_ID];
            else
                return -1;
        }

        // ブーケ現在配達量
        public virtual int PartnerCurrentNum() {
            // Gives 0 when a bouquet is required but none has been carried yet, and -1 when the
            // quest has no bouquet at all.
            if (IsPartnerQuest()) {
                if (this.carried_cargoes.ContainsKey(CargoModel.BOUQUET_ID))
                    return this.carried_cargoes[CargoModel.BOUQUET_ID];
                else
                    return 0;
            }
            return -1;
        }

        // carring_cargoesが完了条件を満たしているか
        // false : 満たしていない, true : 満たしている
        public virtual bool IsCompleteShipping(Dictionary<int, int> carrying_cargoes) {
            // Example: tasks {5: rest 3, open} and {7: finished}. A shipment {5: 3} returns true.
            // A shipment {5: 2}, or one with no key 5, returns false at the first open task.
            for (int i = 0; i < this.cargoes_task.Count; i++) {
                Task t = cargoes_task[i];

                // Tasks already met by carried_cargoes are skipped, so the shipment does not need
                // to include those ids.
                if (t.finish_flag)
                    continue;

                if (carrying_cargoes.ContainsKey(t.id)) {
                    int num = carrying_cargoes[t.id];
                    if (num >= t.rest)
                        continue;
                }
                Debug.Log("IsCompleteShipping:false");
                return false;
            }
            Debug.Log("IsCompleteShipping:true");
            return true;
        }
    }

    [Serializable]
    public class ActiveQuest : Quest {
        public Dictionary<int, int> active_cargoes;
        public Dictionary<int, int> remaining_cargoes;
        public Dictionary<int, int> clainmable_cargoes;

        /// <summary>
        /// The base constructor builds cargoes, tasks and type first. The three extra dictionaries
        /// come from their own keys; the server key "claimable_cargoes" fills clainmable_cargoes.
        /// </summary>
        public ActiveQuest(Hashtable data) : base(data) {
            this.active_cargoes = MakeCargoesDict(data.GetValue<Hashtable>("active_cargoes"));
            this.remaining_cargoes = MakeCargoesDict(data.GetValue<Hashtable>("remaining_cargoes"));
            this.clainmable_cargoes = MakeCargoesDict(data.GetValue<Hashtable>("claimable_cargoes"));
        }
    }

    [Serializable]
    public class Bonus {
        public BonusType type;
        public int spot_id;
        public int amount;		// type : coin
        public int decoration_id;		// type : decoration

        public Bonus(Hashtable data) {
            string bonus_type_str = data.GetValue<string>("type");
            // An unrecognised string is only logged, so type keeps its zero value, COIN.
            if (bonus_type_str == "coin")
                this.type = BonusType.COIN;
            else if (bonus_type_str == "decoration")
                this.type = BonusType.DECORATION;
            else
                Debug.LogError("new type:" + bonus_type_str);

            this.spot_id = data.GetIntValue("spot");
            // Both fields default to -1 when absent, so each bonus type fills only the field its
            // comment names.
            this.amount = data.GetIntValue("amount", -1);
            this.decoration_id = data.GetIntValue("decoration_id", -1);
        }
    }


    [Serializable]
    public class QuestDetail {
        public List<Bonus> bonuses;
        public Dictionary<int, int> active_cargoes;
        public Dictionary<int, int> remaining_cargoes;
        public Dictionary<int, int> clainmable_cargoes;

        public QuestDetail(Hashtable data) {
            ArrayList bonus_ins = data.GetValue<ArrayList>("bonuses");
            this.bonuses = new List<Bonus>();
            // Each entry is cast with as Hashtable, so an entry that is not a Hashtable reaches
            // the Bonus constructor as null.
            for (int i = 0; i < bonus_ins.Count; i++) {
                bonuses.Add(new Bonus(bonus_ins[i] as Hashtable));
            }

            this.active_cargoes = MakeCargoesDict(data.GetValue<Hashtable>("active_cargoes"));
            this.remaining_cargoes = MakeCargoesDict(data.GetValue<Hashtable>("remaining_cargoes"));
            this.clainmable_cargoes = MakeCargoesDict(data.GetValue<Hashtable>("claimable_cargoes"));
        }
    }


    [Serializable]
    public class BouquetFinishResponse : FinishResponse {
        public int used_cash;
        public int cash;
        public Dictionary<int, int> cargoes;

        /// <summary>
        /// The shared cargo fields come from the FinishResponse base. This type adds the cash
        /// spent, the new cash balance and the returned cargo counts.
        /// </summary>
        public BouquetFinishResponse(Hashtable data) : base(data) {
            this.used_cash = data.GetIntValue("used_cash");
            this.cash = data.GetIntValue("cash");
            this.cargoes = QuestModel.MakeCargoesDict(data.GetValue<Hashtable>("cargoes"));
        }

        public override void AcceptUserModel() {
            // Base handling runs first, then the response's cash value is passed to the user model
            // through Cash.
            base.AcceptUserModel();
            UserDataModel user = GameModels.user;
            user.Cash(this.cash);
        }
    }

    #region Request, Response

    /// <summary>
    /// Shared by ActiveQuest, QuestDetail and BouquetFinishResponse. It parses keys the same way
    /// the Quest constructor does, including the throw when two keys parse to the same int.
    /// </summary>
    public static Dictionary<int, int> MakeCargoesDict(Hashtable hash) {
        Dictionary<int, int> dict = new Dictionary<int, int>();
        foreach (string str_id in hash.Keys) {
            dict.Add(int.Parse(str_id), JSonUtil.GetIntValue(hash, str_id));
        }
        return dict;
    }
    //////////////////////////////////////////////////////
    // アクション
    //////////////////////////////////////////////////////

    // active
    public virtual void CallActive(Boo.Lang.ICallable callback) {
        string url = "quest/active";

        // Every handler below turns the shield off before checking the status, so it is cleared on
        // failure as well.
        base.CallApi(url, null, (data) => {
            LoadingShield.Off();
            if (CheckStatus(data)) {
                ArrayList al_quest = data.GetValue<ArrayList>("quests");
                List<ActiveQuest> quests = new List<ActiveQuest>();
                for (int i = 0; i < al_quest.Count; i++) {
                    quests.Add(new ActiveQuest(al_quest[i] as Hashtable));
                }
                // Stored before the callback runs, so the IsCompleteShipping overloads can find
                // these quests by id.
                GameModels.user.ActiveQuests(quests);
                // On success the callback gets the parsed list; on failure it gets the raw
                // response, so callers must check which one arrived.
                callback.Call(new object[] { quests });
            }
            else {
                callback.Call(new object[] { data });
            }
        });
    }

    // available
    public virtual void CallAvailable(int area_id, Boo.Lang.ICallable callback) {
        string url = "quest/available";
        Hashtable sendData = new Boo.Lang.Hash { { "area" , area_id } };

        base.CallApi(url, sendData, (data) => {
            LoadingShield.Off();
            if (CheckStatus(data)) {
                List<Quest> quests = new List<Quest>();
                ArrayList a_quests = data.GetValue<ArrayList>("quests");
                for (int i = 0; i < a_quests.Count; i++) {
                    Hashtable h = a_quests[i] as Hashtable;
                    quests.Add(new Quest(h));
                }
                GameModels.user.AvailableQuests(quests);
                // Unlike CallActive, this passes the raw response even on success. The parsed list
                // reaches only the user model.
                callback.Call(new object[] { data });
            }
            else {
                callback.Call(new object[] { data });
            }
        });
    }

    // buy bouquet
    public virtual void CallBuyBouquet(Quest quest, Boo.Lang.ICallable callback) {
        string url = "quest/buy_bouquet";
        Hashtable sendData = new Boo.Lang.Hash { { "quest" , quest.id } };

        base.CallApi(url, sendData, (data) => {
            LoadingShield.Off();
            // res stays null on failure, so the callback then receives a single null argument.
            BouquetFinishResponse res = null;

            if (CheckStatus(data)) {
                res = new BouquetFinishResponse(data);
                res.AcceptUserModel();
                callback.Call(new object[] { res });
            }
            else {
                callback.Call(new object[] { res });
            }
        });
    }

    // get
    public virtual void CallGet(int quest_id, Boo.Lang.ICallable callback) {
        string url = "quest/get";
        Hashtable sendData = new Boo.Lang.Hash { { "quest" , quest_id } };

        base.CallApi(url, sendData, (data) => {
            LoadingShield.Off();
            if (CheckStatus(data)) {
                // On success the quest is parsed from the nested "quest" table. On failure the raw
                // response is passed instead.
                callback.Call(new object[] {new Quest(data["quest"] as Hashtable)});
            }
            else {
                callback.Call(new object[] { data });
            }
        });
    }

    // select
    public virtual void CallSelect(int quest_id, Boo.Lang.ICallable callback) {
        string url = "quest/select";
        Hashtable sendData = new Boo.Lang.Hash { { "quest" , quest_id } };

        base.CallApi(url, sendData, (data) => {
            LoadingShield.Off();
            if (CheckStatus(data)) {
                QuestDetail questDetail = new QuestDetail(data);
                callback.Call(new object[] { questDetail });
            }
            else {
                Debug.LogError("error");
                // new object[1] calls back with one null argument in place of a QuestDetail.
                callback.Call(new object[1]);
            }
        });
    }
    #endregion


    public virtual bool IsCompleteShipping(int quest_id, Dictionary<int,int> carrying_cargoes)
    {
        // A linear scan that stops at the first active quest with a matching id.
        List<ActiveQuest> quests = GameModels.user.ActiveQuests();
        ActiveQuest target_quest = null;
        for (int i = 0; i < quests.Count; i++) {
            if (quests[i].id == quest_id) {
                target_quest = quests[i];
                break;
            }
        }
        if (target_quest == null) {
            Debug.LogWarning("No such quest_id: " + quest_id);
            // An id that is not among the active quests counts as not complete, with only a
            // warning logged.
            return false;
        } else {
            return target_quest.IsCompleteShipping(carrying_cargoes);
        }
    }

    public virtual bool IsCompleteShipping(System.Object shipping)
    {
        int quest_id;
        Dictionary<int, int> carrying_cargoes = null;
        // Compares exact runtime types, so an instance of a subclass of either type falls through
        // to the error branch.
        if (shipping.GetType() == typeof(ShippingModel.Shipping)) {
            quest_id = (shipping as ShippingModel.Shipping).quest_id;
            carrying_cargoes = (shipping as ShippingModel.Shipping).GetCargoesDict();
        } else if (shipping.GetType() == typeof(RelayModel.Claimable)) {
            quest_id = (shipping as RelayModel.Claimable).quest_id;
            carrying_cargoes = (shipping as RelayModel.Claimable).cargoes;
        } else {
            Debug.LogError("[Wrong paramater] shipping must be type of ShippingModel.Shipping or RelayModel.Claimable");
            return false;
        }

        // Both accepted shapes are reduced to a quest id and a cargo dictionary, then checked by
        // the id-based overload.
        return IsCompleteShipping(quest_id, carrying_cargoes);
    }

	public virtual void Main () {}
}
