/*
 * Drives scene changes in a Unity game where each screen is a set of scenes loaded additively and
 * a log records how each screen was built. Each static transition method sets
 * currentScene/beforeScene and passes SceneLog.Set a list of shared scenes to reload, a list of
 * screen scenes and a music name. Set either loads at once (Login) or starts the wipe; the
 * "OnComplete" wipe event then runs Load on the newest entry. Screen scenes are parented under a
 * "TempScenes" object so the next change can destroy them together. Back rebuilds the previous
 * entry's screen, and BackToLogin clears everything and starts over at Login.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class SceneController : MonoBehaviour
{
    /// <summary>
    /// Name of the screen being built or shown, set by every transition before SceneLog.Set so the
    /// log entry and Load see the new value.
    /// </summary>
    public static string currentScene = string.Empty;
    /// <summary>
    /// The value currentScene held before the most recent transition or back step.
    /// </summary>
    public static string beforeScene = string.Empty;

    /// <summary>
    /// Set by the first Awake; every static entry point (Back, BackToLogin, SceneLog.Set) goes
    /// through it, so none of them can run before Awake.
    /// </summary>
    private static SceneController instance;
    /// <summary>
    /// Parent of every loaded screen scene root; destroying its children removes the current
    /// screen.
    /// </summary>
    private GameObject tempScenes;
    public enum TypeChange { MAP_TO_PARTNERMAP, PARTNERMAP_TO_MAP };
    /// <summary>
    /// Set only by MapToPartnerMap and PartnerMapToMap, before they log, so it already holds its
    /// new value when the map scenes load.
    /// </summary>
    public static TypeChange typeChange;

    public static string GetCurrentScene()
    {
        return currentScene;
    }

    public static string GetBeforeScene()
    {
        return beforeScene;
    }

    public void Awake()
    {
        // Only the first controller registers itself and runs the SDK setup; later ones return
        // here.
        if (instance)
            return;
        instance = this;

        // Notification
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PushNotification.init();
            Tapjoy.connect();
        }
        OpenFeint.init();
    }

    // Use this for initialization
    public void Start()
    {
        // Map screens are revealed only when "MapWipeReadyEvent" arrives, not at the end of Load;
        // the first call swaps this handler for MapReadyEvent.
        EventDispatcher.addEventListener("MapWipeReadyEvent", this, "MapReadyFirstEvent");
        EventDispatcher.addEventListener("WipeEvent", this, "WipeEvent");

        // Created once per controller and reused for the whole session as the holder of screen
        // scenes.
        tempScenes = new GameObject();
        tempScenes.name = "TempScenes";

        // とにかく画面にだしとくやつ
        Common();

        // Common must run before Login: each sets currentScene to "Login", so Set starts Load at
        // once. Common's entry has no screen scenes, so its Load finishes without yielding before
        // Login adds its own entry, and each Load reads the entry just added.
        Login();
    }

    public void OnDestroy()
    {
        // Start registered "MapReadyFirstEvent", which swaps itself for "MapReadyEvent" once the
        // map has loaded; either may still be registered, so both are removed.
        EventDispatcher.removeEventListener("MapWipeReadyEvent", this, "MapReadyFirstEvent");
        EventDispatcher.removeEventListener("MapWipeReadyEvent", this, "MapReadyEvent");
        EventDispatcher.removeEventListener("WipeEvent", this, "WipeEvent");
    }

    /// <summary>
    /// The bool argument is ignored; both map handlers only remove the wipe.
    /// </summary>
    public void MapReadyFirstEvent(bool flag)
    {
        EventDispatcher.removeEventListener("MapWipeReadyEvent", this, "MapReadyFirstEvent");
        EventDispatcher.addEventListener("MapWipeReadyEvent", this, "MapReadyEvent");

        Wipe(false);
    }

    /// <summary>
    /// Called on later map loads once the first-load handler has been swapped out.
    /// </summary>
    public void MapReadyEvent(bool flag)
    {
        Wipe(false);
    }

    //ワイプイベントハンドラ
    public void WipeEvent(string type)
    {
        // Only "OnComplete" (the screen fully covered) starts the load; "OffComplete" needs no
        // action.
        switch (type)
        {
            case "OnComplete":
                WipeToLoad();
                break;
            case "OffComplete": break;
        }
    }

    // ワイプオン
    public void WipeToLoad()
    {
        // Load is a coroutine because non-map screens wait on each async scene load.
        StartCoroutine(Load());
    }

    // シーンLoad
    public IEnumerator Load()
    {
        // Always builds the newest log entry, which is the one SceneLog.Set just added.
        List<Hashtable> log = SceneLog.Get();
        int logLastIndex = log.Count - 1;
        Hashtable data = log[logLastIndex];
        // commonload holds shared scenes that sit outside TempScenes; screen scenes in load are
        // the only ones the TempScenes sweep removes.
        string[] commonload = (string[])data["commonload"];
        string[] load = (string[])data["load"];
        string bgm = (string)data["bgm"];

        // 共通以外を削除
        foreach (string s in commonload)
        {
            TimeUtil.StartStopwatch();
            // Any existing root object named after the shared scene is destroyed, then the scene
            // is loaded again, so a shared scene is replaced rather than duplicated.
            Destroy(GameObject.Find(s));
            Debug.Log("[scene] Destroy:" + s + ":" + TimeUtil.StopStopWatch());
            TimeUtil.StartStopwatch();

            // Loaded synchronously, so shared scenes are in place before the old screen is
            // cleared.
            Application.LoadLevelAdditive(s);
            Debug.Log("[scene] Additive:" + s + ":" + TimeUtil.StopStopWatch());
        }

        // TempSceneを削除
        foreach (Transform childScene in tempScenes.transform)
        {
            TimeUtil.StartStopwatch();
            // Unity defers Destroy to the end of the frame, so removing children inside this loop
            // does not disturb the iteration.
            Destroy(childScene.gameObject);
            Debug.Log("[scene] Destroy:" + childScene.name + ":" + TimeUtil.StopStopWatch());
        }

        // Run after the old screen is marked for removal and before the new scenes load.
        Resources.UnloadUnusedAssets();

        // リソースロード
        foreach (string s in load)
        {
            TimeUtil.StartStopwatch();
            // Non-map screens load one scene at a time and wait for each. For "Map", MapGUIScene
            // and MapScene are started together without waiting, so the "Add" log below times only
            // the start; AsyncLoadScene logs the real time.
            if (currentScene != "Map")
            {
                AsyncOperation async = Application.LoadLevelAdditiveAsync(s);
                yield return async;

                // The leading "/" limits the search to root objects, so each scene is expected to
                // have a root object named after it; if none is found it stays at the root and
                // later TempScenes sweeps do not remove it.
                GameObject scene = GameObject.Find("/" + s);
                if (scene)
                    scene.transform.parent = tempScenes.transform;
            }
            else
            {
                StartCoroutine(AsyncLoadScene(s));
            }

            Debug.Log("[scene] Add:" + s + ":" + TimeUtil.StopStopWatch());
        }
        // Login and Map keep the wipe on here: Map drops it in the MapWipeReadyEvent handlers, and
        // Login has no such step in this code.
        if (currentScene != "Login" && currentScene != "Map")
            Wipe(false);
        // An empty name keeps the music already playing; e.g. Continent to Map passes "" and the
        // map music carries on.
        if (bgm != string.Empty)
            SoundManager.BGM(bgm);
    }

    public IEnumerator AsyncLoadScene(string loadScene)
    {
        // Used by BackTo (awaited in order) and by Load for the map (started in parallel).
        Stopwatch s = TimeUtil.CreateStopWatch();
        AsyncOperation async = Application.LoadLevelAdditiveAsync(loadScene);
        yield return async;
        // Same root-object lookup and reparenting as in Load, so back-loaded screens are also
        // cleared by the next sweep.
        GameObject scene = GameObject.Find("/" + loadScene);
        if (scene)
            scene.transform.parent = tempScenes.transform;

        TimeUtil.LogStopWatch(s, loadScene + " scene loaded.");
    }

    // ワイプオンオフ
    public void Wipe(bool onFlag)
    {
        if (onFlag)
            WipeController.On();
        else
            WipeController.Off();
    }

    /*****************************
	 * 
	 * 戻るボタン
	 * 
	 *****************************/
    public static void Back()
    {
        // Runs as a coroutine on the stored instance, since static code cannot start one itself.
        instance.StartCoroutine(instance.BackTo());
    }
    public IEnumerator BackTo()
    {
        List<Hashtable> log = SceneLog.Get();
        int logLastIndex = log.Count - 1;
        // Needs at least two entries: with four entries it rebuilds index 2 and at the end removes
        // index 3, so index 2 becomes the newest entry again.
        int logBackIndex = logLastIndex - 1;
        Hashtable data = log[logLastIndex];
        Hashtable backData = log[logBackIndex];
        string[] load = (string[])backData["load"];
        string bgm = (string)backData["bgm"];
        beforeScene = currentScene;
        // The scene name comes from the log entry, which holds the value currentScene had when
        // that entry was made.
        currentScene = (string)backData["scene"];

        // TempSceneを削除
        foreach (Transform childScene in tempScenes.transform)
        {
            Destroy(childScene.gameObject);
        }

        // リソースロード
        foreach (string s in load)
        {
            // Screen scenes reload one after another; shared scenes are not reloaded, no wipe is
            // shown, and unused assets are not unloaded on this path.
            yield return StartCoroutine(AsyncLoadScene(s));
        }

        if (currentScene != "Login" && currentScene != "Map")
            Wipe(false);
        if (bgm != string.Empty)
            SoundManager.BGM(bgm);
        // Removed only after the previous screen is rebuilt, so a further Back reads the right
        // pair of entries.
        SceneLog.Remove(logLastIndex);
    }

    // ログインに戻る
    public static void BackToLogin()
    {
        instance.BackToLoginStart();
    }

    public void BackToLoginStart()
    {
        // The steps below run synchronously in one call.
        List<Hashtable> log = SceneLog.Get();
        int logLastIndex = log.Count - 1;
        Hashtable data = log[logLastIndex];
        string backScene = string.Empty;
        // TempSceneを削除
        foreach (Transform childScene in tempScenes.transform)
        {
            Destroy(childScene.gameObject);
        }

        // 共通シーンを削除
        Destroy(GameObject.Find("/TutorialScene"));
        // Removes the two shared scenes added by LoginToTop; AlertScene and WipeScene from Common
        // are kept.
        Destroy(GameObject.Find("/CommonGUIScene"));

        SoundManager.StopBGM();

        // The log restarts empty, so after Login it holds one entry and Back needs another screen
        // logged before it can run.
        SceneLog.RemoveAll();

        // currentScene becomes "Login" here, so Set starts Load at once without a wipe.
        Login();
    }

    // 記録
    public class SceneLog
    {
        /// <summary>
        /// Null until the first Set; Get returns null before then. Each Hashtable has the keys
        /// "commonload", "load", "bgm" and "scene".
        /// </summary>
        static List<Hashtable> log;

        // 記録
        static public void Set(string[] commonload, string[] load, string bgm)
        {
            Hashtable data = new Hashtable()
        {
            {"commonload", commonload},
            {"load", load},
            {"bgm", bgm},
            {"scene", currentScene}
        };

            // Created lazily, so Set works before any RemoveAll.
            if (log == null)
                log = new List<Hashtable>();
            log.Add(data);

            // Login loads without a wipe. Other screens turn the wipe on, and loading waits for
            // its "OnComplete" event.
            if (currentScene == "Login")
                instance.StartCoroutine(instance.Load());
            else
                instance.Wipe(true);
        }
        // 取得
        static public List<Hashtable> Get()
        {
            // Returns the live list, so callers see and change the same entries.
            return log;
        }
        // 削除
        static public void Remove(int index)
        {
            log.RemoveAt(index);
        }
        // 全削除
        static public void RemoveAll()
        {
            log = new List<Hashtable>();
        }
    }

    // Login
    public static void Common()
    {
        beforeScene = currentScene;
        currentScene = "Login";

        string[] commonload = new string[] { "AlertScene", "WipeScene" };
        string[] load = new string[] { };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    public static void Login()
    {
        beforeScene = currentScene;
        currentScene = "Login";

        string[] commonload = new string[] { };
        string[] load = new string[] { "LoginScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    public static void LoadingToTop()
    {
        // The quest list reply goes to OnQuestAvailable, which ends in LoginToTop.
        GameModels.quest.CallAvailable(99, new HashtableCallable(OnQuestAvailable));
    }
    internal static void OnQuestAvailable(Hashtable data) {
        // Stays true unless a quest with id 1 is in the list; e.g. ids 2 and 5 give true, ids 1
        // and 3 give false.
        bool isTutorial = true;
        ArrayList ary_quests = JSonUtil.GetValue<ArrayList>(data, "quests");
       
        foreach (object item in ary_quests)
        {
            Hashtable quest = item as Hashtable;
            // Convert.ToInt32 accepts the boxed id whether the JSON parser produced an int, long
            // or double.
            int id = System.Convert.ToInt32(quest["id"]);
            if (id == 1)
            {
                isTutorial = false;
                break;
            }
        }
        // The flag is handed over before the map scenes are logged and loaded.
        TutorialController.SetQuest1Clear(isTutorial);
        LoginToTop();
    }

    public static void LoginToTop()
    {
        beforeScene = currentScene;
        currentScene = "Map";

        string[] commonload = new string[] { "TutorialScene", "CommonGUIScene" };
        // The first map load also reloads the tutorial and common GUI scenes and starts the map
        // music.
        string[] load = new string[] { "MapGUIScene", "MapScene" };
        string bgm = "map";

        SceneLog.Set(commonload, load, bgm);
    }

    // Map system ------------------------------
    // Map -> Map

    public static void MapToMap()
    {
        beforeScene = currentScene;
        currentScene = "Map";

        string[] commonload = new string[] { };
        string[] load = new string[] { "MapGUIScene", "MapScene" };
        string bgm = string.Empty;
        
        SceneLog.Set(commonload, load, bgm);
    }

    // Map -> PartnerMap
    public static void MapToPartnerMap()
    {
        // Set before SceneLog.Set so it is already current when the map scenes load.
        typeChange = TypeChange.MAP_TO_PARTNERMAP;

        beforeScene = currentScene;
        currentScene = "Map";

        string[] commonload = new string[] { };
        string[] load = new string[] { "MapGUIScene", "MapScene" };
        string bgm = string.Empty;
        
        SceneLog.Set(commonload, load, bgm);
    }

    // PartnerMap -> Map
    public static void PartnerMapToMap()
    {
        typeChange = TypeChange.PARTNERMAP_TO_MAP;

        beforeScene = currentScene;
        currentScene = "Map";

        string[] commonload = new string[] { };
        string[] load = new string[] { "MapGUIScene", "MapScene" };
        string bgm = string.Empty;
        
        SceneLog.Set(commonload, load, bgm);
    } 

    // Map -> Continent
    public static void MapToContinent()
    {
        beforeScene = currentScene;
        currentScene = "Continent";

        string[] commonload = new string[] { };
        string[] load = new string[] { "MapContinentScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Continent -> Map
    public static void ContinentToMap()
    {
        beforeScene = currentScene;
        currentScene = "Map";

        string[] commonload = new string[] { };
        string[] load = new string[] { "MapGUIScene", "MapScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Map -> Office
    public static void MapToOffice()
    {
        beforeScene = currentScene;
        currentScene = "Office";

        string[] commonload = new string[] { };
        string[] load = new string[] { "OfficeScene" };
        string bgm = "office";

        SceneLog.Set(commonload, load, bgm);
    }

    // Office -> Map
    public static void OfficeToMap()
    {
        beforeScene = currentScene;
        currentScene = "Map";

        string[] commonload = new string[] { };
        string[] load = new string[] { "MapGUIScene", "MapScene" };
        string bgm = "map";

        SceneLog.Set(commonload, load, bgm);
    }

    // Map -> Garage
    public static void MapToGarage()
    {
        beforeScene = currentScene;
        currentScene = "Garage";

        string[] commonload = new string[] { };
        string[] load = new string[] { "GarageScene" };
        // The garage reached from the map switches to the office music; from the office
        // (OfficeToGarage) it passes "" and keeps the music already playing.
        string bgm = "office";

        SceneLog.Set(commonload, load, bgm);
    }

    // Office -> PartnerMap
    public static void OfficeToPartnerMap()
    {
        beforeScene = currentScene;
        // Both map variants set currentScene to "Map", so the map reveal always comes from
        // MapWipeReadyEvent, not from Load.
        currentScene = "Map";

        string[] commonload = new string[] { };
        string[] load = new string[] { "MapGUIScene", "MapScene" };
        string bgm = "map";
        SceneLog.Set(commonload, load, bgm);
    }

    // PartnerMap -> Office
    public static void PartnerMapToOffice()
    {
        beforeScene = currentScene;
        currentScene = "Office";

        string[] commonload = new string[] { };
        string[] load = new string[] { "OfficeScene" };
        string bgm = "office";

        SceneLog.Set(commonload, load, bgm);
    }

    // Office -> Garage
    public static void OfficeToGarage()
    {
        beforeScene = currentScene;
        currentScene = "Garage";

        string[] commonload = new string[] { };
        string[] load = new string[] { "GarageScene" };
        // Moves between office screens pass an empty music name, so the office music keeps
        // playing.
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Garage ->Office
    public static void GarageToOffice()
    {
        beforeScene = currentScene;
        currentScene = "Office";

        string[] commonload = new string[] { };
        string[] load = new string[] { "OfficeScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Office -> Cargoes
    public static void OfficeToCargoes()
    {
        beforeScene = currentScene;
        currentScene = "Cargoes";

        string[] commonload = new string[] { };
        string[] load = new string[] { "CargoesScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Cargoes -> Office
    public static void CargoesToOffice()
    {
        beforeScene = currentScene;
        currentScene = "Office";

        string[] commonload = new string[] { };
        string[] load = new string[] { "OfficeScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Office -> Achievement
    public static void OfficeToAchievement()
    {
        beforeScene = currentScene;
        currentScene = "Achievement";

        string[] commonload = new string[] { };
        string[] load = new string[] { "AchievementScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Achievement -> Office
    public static void AchievementToOffice()
    {
        beforeScene = currentScene;
        currentScene = "Office";

        string[] commonload = new string[] { };
        string[] load = new string[] { "OfficeScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Office -> Gift
    public static void OfficeToGift()
    {
        beforeScene = currentScene;
        currentScene = "Gift";

        string[] commonload = new string[] { };
        string[] load = new string[] { "GiftScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Gift -> Office
    public static void GiftToOffice()
    {
        beforeScene = currentScene;
        currentScene = "Office";

        string[] commonload = new string[] { };
        string[] load = new string[] { "OfficeScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Office -> Status
    public static void OfficeToStatus()
    {
        beforeScene = currentScene;
        currentScene = "Status";

        string[] commonload = new string[] { };
        string[] load = new string[] { "StatusScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Status -> Office
    public static void StatusToOffice()
    {
        beforeScene = currentScene;
        currentScene = "Office";

        string[] commonload = new string[] { };
        string[] load = new string[] { "OfficeScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Status -> Setting
    public static void StatusToSetting()
    {
        beforeScene = currentScene;
        // Setting can be reached from Status or Office; Back returns along the log, not to a fixed
        // screen.
        currentScene = "Setting";

        string[] commonload = new string[] { };
        string[] load = new string[] { "SettingScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Offie -> Setting
    public static void OfficeToSetting()
    {
        beforeScene = currentScene;
        currentScene = "Setting";

        string[] commonload = new string[] { };
        string[] load = new string[] { "SettingScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Setting -> Office
    public static void SettingToOffice()
    {
        // Leaving by this method adds a new log entry instead of removing one as Back does, so the
        // log keeps growing with each forward move.
        beforeScene = currentScene;
        currentScene = "Office";

        string[] commonload = new string[] { };
        string[] load = new string[] { "OfficeScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Office -> Help
    public static void OfficeToHelp()
    {
        beforeScene = currentScene;
        currentScene = "Help";

        string[] commonload = new string[] { };
        string[] load = new string[] { "HelpScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }

    // Help -> Office
    public static void HelpToOffice()
    {
        beforeScene = currentScene;
        currentScene = "Office";

        string[] commonload = new string[] { };
        string[] load = new string[] { "OfficeScene" };
        string bgm = string.Empty;

        SceneLog.Set(commonload, load, bgm);
    }
}
