/*
 * Parses a quest-finish server reply on top of the level-up fields and applies it to the shared
 * user model. The base constructor reads exp, coin, level and gas; this one adds quest flags,
 * opened spot and area ids, decoration ids and help-ticket counts. AcceptUserModel applies the
 * base changes first, then tickets, spots and areas, and on a first completion reports the
 * player's cargo weight to the leaderboards once login answers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class FinishResponse : LevelUpResponse {
    public FinishResponse(Hashtable data):base(data) {
        is_quest_completed = JSonUtil.GetValue(data, "is_quest_completed", false);
        is_first_complete = JSonUtil.GetValue(data, "is_first_complete", false);
        var spots = data["open_spots"] as ArrayList;
        open_spots = JSonUtil.ArrayListToIntArr(spots);
        var areas = data["open_areas"] as ArrayList;
        open_areas = JSonUtil.ArrayListToIntArr(areas);
        var normals = data["normal_decorations"] as ArrayList;
        normal_decorations = JSonUtil.ArrayListToIntArr(normals);
        var specials = data["special_decorations"] as ArrayList;
        special_decorations = JSonUtil.ArrayListToIntArr(specials);
        reward_help_tickets = JSonUtil.GetIntValue(data, "reward_help_tickets");
        help_tickets = JSonUtil.GetIntValue(data, "help_tickets");
    }

    public override void AcceptUserModel() {
        base.AcceptUserModel();

        UserDataModel user = GameModels.user;
        // The ticket total is written without checking reward_help_tickets, unlike the base
        // class's reward-guarded updates.
        user.HelpTickets(help_tickets);

        if (open_spots.Length > 0) {
            Dictionary<int, SpotModel.UserSpot> spots = GameModels.user.UserSpots();
                foreach(int i in open_spots) {
                // Ids that the user's spot dictionary lacks are skipped rather than added.
                if(spots.ContainsKey(i)) spots[i].is_opened = true;
                }
        }

        if (open_areas.Length > 0) {
            int[] areas = GameModels.user.OpenedAreas();
            // Builds a new array holding the old ids and then the new ones, e.g. {1,2} plus {5}
            // gives {1,2,5}; ids already present are not filtered out.
            int[] temp = new int[areas.Length + open_areas.Length];
            int k = 0;
            for(int i=0; i<areas.Length; i++) temp[k++] = areas[i];
            for(int i=0; i<open_areas.Length; i++) temp[k++] = open_areas[i];
            GameModels.user.OpenedAreas(temp);
        }

        if(is_first_complete && GameCenter.isAvailable()) GameCenter.login((err, data)=>{
            reportGameCenter();
        });
    }
    
    private void reportGameCenter() {
        GameModels.user_setting.CallTitleStatus(new HashtableCallable(delegate(Hashtable title_data) {
            // The reported score is the cargo_weight field of the title status reply, cast to long
            // for both leaderboards.
            int total_cargo_value = JSonUtil.GetIntValue(title_data, "cargo_weight");
            
            GameCenter.reportScore("01", (long)total_cargo_value);
            OpenFeint.reportScore("OPENFEINT_LEADERBOARD_ID", (long)total_cargo_value);
        }));
    }

    /// <summary>
    /// Adapts an Action&lt;Hashtable&gt; to the ICallable that CallTitleStatus takes; the first
    /// argument is cast with as, so a non-Hashtable arrives as null, and the return value is always
    /// null.
    /// </summary>
    private class HashtableCallable : Boo.Lang.ICallable {
        private readonly Action<Hashtable> action;

        public HashtableCallable(Action<Hashtable> action) {
            this.action = action;
        }

        public object Call(object[] args) {
            action(args[0] as Hashtable);
            return null;
        }
    }

    public bool is_quest_completed;
    public bool is_first_complete;
    public int[] open_spots;
    public int[] open_areas;
    public int[] normal_decorations;
    public int[] special_decorations;
    public int reward_help_tickets;
    public int help_tickets;

    override public string ToString() {
        return "quest_comp:" + is_quest_completed + " is_first:" +is_first_complete +
               " open spots:" + open_spots +
                " open areas:" + open_areas + " normal_decorations:" + normal_decorations +
                " special_decorations:" + special_decorations + " get help:" + reward_help_tickets +
                " get coin:" + reward_coin + " get exp:" + exp;
    }
}
