/*
 * Keeps a static queue of update messages and refreshes parts of the screen. InfoAdd appends a
 * message unless it is an ARRIVE right after another ARRIVE, Info hands the whole queue to
 * InfoController, and InfoDel drops the oldest entry.
 */
using System.Collections.Generic;

using UnityEngine;
using static UpdateModel;

public class UIUpdateManager : MonoBehaviour {
	/// <summary>
	/// Queue of info messages shown by InfoController; the oldest is at index 0.
	/// </summary>
	public class InfoLog {
		static List<BaseUpdate> log;
		
		// 追加
		static public void Set(BaseUpdate data) {
			if (log == null) log = new List<BaseUpdate>();
			// The list is created first because DuplicationCheck reads log.Count without a null
			// test.
			if(!DuplicationCheck(data)) log.Add(data);
		}
		
		// 取得
		static public List<BaseUpdate> Get() {
			return log;
		}
		
		// フロント消去
		static public void DelFirst() {
			if (log == null || log.Count <= 0) return;
			log.RemoveAt(0);
		}

		// 重複チェック
		static public bool DuplicationCheck(BaseUpdate data) {
			bool isDuplicate = false;
			if (log.Count > 0) {
				BaseUpdate oldData = log[log.Count-1];
				// Only the newest entry is compared, so ARRIVE, then another type, then ARRIVE
				// keeps both ARRIVE messages.
				if (oldData.type == Type.ARRIVE && data.type == Type.ARRIVE)
					isDuplicate = true;
	        } else {
            	isDuplicate = false;
        	}
            return isDuplicate;
		}
	}

    public static void Common()
    {
        // On the partner map only the partner view refreshes; news, gas and cash refresh only on
        // the player's own map.
        if (GameModels.IsPartnerMap())
        {
            MapTopPartnerController.MyUpdate();
        }
        else
        {
            NewsController.NewsUpdate();

            MapTopController.WipUpdate();

            GasCashController.GasUpdate();
            GasCashController.CashUpdate();
        }
    }

    private static UIUpdateManager instance;

    public void Awake()
    {
        Debug.LogWarning("UIUpdateManager");
        // A second instance only logs an error and stays alive; instance keeps pointing at the
        // first one.
        if (instance)
        {
            Debug.LogError("UIUpdateManager is Singleton. use GetInstance()");
        }
        else
        {
            instance = this;
        }
    }

    // ------------------------------------
    public static void InfoAdd(BaseUpdate data)
    {
        InfoLog.Set(data);
    }

    // ------------------------------------
    public static void InfoDel()
    {
        InfoLog.DelFirst();
    }

    // ------------------------------------
    public static void Info()
    {
        // Before the first InfoAdd, Get returns null, so null is passed here.
        InfoController.InfoUpdate(InfoLog.Get());
    }
}
