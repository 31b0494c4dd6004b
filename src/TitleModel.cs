/*
 * Downloads the title master list and stores it on GameModels.master.titles as a dictionary keyed
 * by numeric title id, each entry keeping only a name and a description. The callback receives the
 * raw response whether or not the status check passes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Boo.Lang;

[Serializable]
public class TitleModel : ServerModel
{
    [Serializable]
    public class Title
    {
        public string name;
        public string description;

        public Title (Hashtable data) {

            name = JSonUtil.GetValue<string>(data, "name");
            description = JSonUtil.GetValue<string>(data, "description");
        }
    }

    public TitleModel () : base ()
    {
    }

    public virtual void CallList (ICallable callback) {
        // download MasterData
        CallLocalOrApi("title/list", null, delegate(Hashtable data){
            LoadingShield.Off();
            if (CheckStatus(data)) {
                Hashtable titles_data = data["titles"] as Hashtable;

                // A fresh dictionary is filled and then assigned in one step, so the previous
                // titles are replaced rather than merged; int.Parse throws on a key that is not a
                // number.
                Dictionary<int, Title> _titles = new Dictionary<int, Title>();
                foreach (var _id in titles_data.Keys) {
                    string idStr = _id as string;
                    var _title = new Title(titles_data[_id] as Hashtable);
                    _titles.Add(int.Parse(idStr), _title);
                }
                GameModels.master.titles = _titles;

                callback.Call(new object[]{ data });
            }
            else {
                callback.Call(new object[]{ data });
            }
        }, false);
    }

    public virtual void Main () {
    }
}
