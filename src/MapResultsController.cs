/*
 * Shows the outcome of a finished or abandoned delivery and walks the player through its rewards
 * and unlocks, one tap at a time. A selection event from the result list, or a direct call,
 * reaches one of the MapResult overloads. These finish the delivery on the server, load its quest,
 * and then call Response, which copies the reward fields into private fields and picks the first
 * screen. The string field state names the current step, and ShieldButtonTap moves to the next one
 * on each tap: Done, then Normal or Expansion, then the clear-bonus and level-up coroutines, the
 * spot or area unlock, the level up and the vehicle unlock. GoToEnd resets the sub-controllers
 * through MapResultsFormatEvent, dismisses both panel managers and sends events telling the map
 * what opened. Awake must cache the child transforms before any Format or state method runs.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MapResultsController : MonoBehaviour
{
    /// <summary>
    /// Switches between the list, result and clear screens; the panel names used with it are
    /// "MapListPanel", "MapResultPanel" and "ClearPanel".
    /// </summary>
    public UIPanelManager panels;
    public UIPanelManager naviPanels;
    public MapListResultsController mapListResultsController;
    public TargetQuestController targetQuestController;
    public ListItemGetController listItemGetController;
    public ClearController clearController;
    public MapResultsAlertController mapResultsAlertController;
    /// <summary>
    /// Each share button is disabled only after its post succeeds.
    /// </summary>
    public UIButton twitterButton;
    public UIButton facebookButton;
    /// <summary>
    /// Hidden when the unlock sequence reaches its end, just before the navigation's "ButtonPanel"
    /// is brought in.
    /// </summary>
    public Transform lockKey;
    public GameObject shield;
    /// <summary>
    /// Results still waiting to be viewed. Response removes the chosen entry, and ListCheck uses
    /// the remaining count to choose between returning to the list and ending.
    /// </summary>
    private ArrayList resultArr;
    /// <summary>
    /// Kept so that VehicleBrokenOkEvent can resume the finish or retire for this shipping after
    /// the broken-vehicle alert is closed.
    /// </summary>
    private ShippingModel.Shipping shipping;
    private QuestModel.Quest quest;
    /// <summary>
    /// The fields from here through open_vehicle_ids hold the last server response. The state
    /// methods and GoToEnd read them, and Format leaves them untouched.
    /// </summary>
    private bool is_quest_completed;
    private bool is_first_complete;
    private int[] open_spots;
    private int[] open_areas;
    private int[] normal_decorations;
    private int[] special_decorations;
    private int reward_help_tickets;
    private int help_tickets;
    private int reward_coin;
    private int coin;
    private int reward_exp;
    private int exp;
    /// <summary>
    /// A value of -1 means no level up; LevelUpCheck treats every other value, including 0, as a
    /// level up.
    /// </summary>
    private int level;
    private int max_gas;
    private int gas;
    private int[] open_vehicle_ids;
    /// <summary>
    /// Empty after Format, and no case in ShieldButtonTap matches an empty string, so a tap in that
    /// state only plays the select sound.
    /// </summary>
    private string state = string.Empty;
    private PackedSprite resultPic;
    private PackedSprite resultStamp;
    private Transform coinIcon;
    private Transform expIcon;
    private SpriteText coinText;
    private SpriteText expText;
    private PackedSprite questChara;
    private Transform resultPicTF;
    private Transform resultStampTF;
    private Transform targetQuest;
    private Transform questCharaTF;
    private Transform itemGetTF;
    /// <summary>
    /// Set only by MapResultLevelup. It sends GoToEnd down its first branch, so the unlock arrays
    /// are not read, and GoToEnd clears it again.
    /// </summary>
    private bool levelupOnlyFlag = false;
    /// <summary>
    /// Remembers a retire across the broken-vehicle alert; Retire clears it once it has run.
    /// </summary>
    private bool retireFlag = false;
    private bool clearBonusStartedFlag = false;

    public virtual void Awake()
    {
        // These paths must exist under the panel. Transform.Find returns null for a missing child,
        // and the GetComponent calls below would then throw.
        Transform mapResultPanel = panels.transform.Find("MapResultPanel/GameObject");
        resultPicTF = mapResultPanel.Find("ResultPic");
        resultStampTF = mapResultPanel.Find("ResultStamp");
        targetQuest = mapResultPanel.Find("TargetQuest");
        questCharaTF = mapResultPanel.Find("QuestChara");
        itemGetTF = mapResultPanel.Find("ItemGet");

        resultPic = resultPicTF.GetComponent<PackedSprite>();
        resultStamp = resultStampTF.GetComponent<PackedSprite>();
        coinIcon = mapResultPanel.Find("CoinIcon");
        expIcon = mapResultPanel.Find("ExpIcon");
        coinText = mapResultPanel.Find("CoinText").GetComponent<SpriteText>();
        expText = mapResultPanel.Find("ExpText").GetComponent<SpriteText>();
        questChara = questCharaTF.GetComponent<PackedSprite>();

        // Starts the result screen in its reset state: no stamp, target quest or character,
        // zero-scaled icons and empty texts.
        Format();
    }

    public virtual void Start()
    {
        // Listeners are bound by method name as a string, so renaming a handler breaks its event.
        // OnDestroy removes the same three pairs.
        EventDispatcher.addEventListener("ResultListSelectedEvent", this, "MapListSelectedEvent");
        EventDispatcher.addEventListener("VehicleBrokenOkEvent", this, "VehicleBrokenOkEvent");
        EventDispatcher.addEventListener("MapResultsFormatEvent", this, "MapResultsFormatEvent");

        CommonGUIController.GasCashSwitch(false);
    }

    public virtual void OnDestroy()
    {
        EventDispatcher.removeEventListener("ResultListSelectedEvent", this, "MapListSelectedEvent");
        EventDispatcher.removeEventListener("VehicleBrokenOkEvent", this, "VehicleBrokenOkEvent");
        EventDispatcher.removeEventListener("MapResultsFormatEvent", this, "MapResultsFormatEvent");
    }

    /// <summary>
    /// The flag is ignored. GoToEnd and BackToTop dispatch this event, so this object resets its
    /// own sub-controllers through it as well.
    /// </summary>
    public virtual void MapResultsFormatEvent(bool flag)
    {
        mapListResultsController.ListFormat();
        listItemGetController.ListFormat();
        targetQuestController.Format();
        clearController.Format();
    }

    public virtual void MapListSelectedEvent(Hashtable data)
    {
        // Dispatches on the exact runtime type, so any other type, subclasses included, is
        // ignored. A null "value" would throw on GetType.
        if (data["value"].GetType() == typeof(ShippingModel.Shipping))
        {
            ShippingModel.Shipping shipping_item = data["value"] as ShippingModel.Shipping;
            MapResult(shipping_item);
        }
        else if (data["value"].GetType() == typeof(RelayModel.Claimable))
        {
            RelayModel.Claimable claimable = data["value"] as RelayModel.Claimable;
            MapResult(claimable);
        }
    }

    /// <summary>
    /// Runs after the player confirms the broken-vehicle alert; retireFlag decides whether that
    /// confirmation leads to retiring or finishing.
    /// </summary>
    public virtual void VehicleBrokenOkEvent(bool flag)
    {
        if (retireFlag)
            Retire();
        else
            MapResultShipping();
    }

    /// <summary>
    /// Stores the list and hands it to the list controller through a Unity SendMessage call to
    /// "ListSet".
    /// </summary>
    public virtual void MapList(ArrayList arr)
    {
        resultArr = arr;
        mapListResultsController.SendMessage("ListSet", resultArr);
        GoToList();
    }

    /// <summary>
    /// Sends the current resultArr again, which is one entry shorter after each finished result,
    /// and slides the list back in.
    /// </summary>
    public virtual void MapListBackTo()
    {
        mapListResultsController.SendMessage("ListSet", resultArr);
        BackToList();
    }

    /// <summary>
    /// Also clears clearBonusStartedFlag, so ClearBonus can run again for the next result.
    /// </summary>
    public virtual void Format()
    {
        state = string.Empty;
        resultStampTF.gameObject.SetActiveRecursively(false);
        targetQuest.gameObject.SetActiveRecursively(false);
        questCharaTF.gameObject.SetActiveRecursively(false);
        resultPic.StopAnim();
        resultStamp.StopAnim();

        coinIcon.transform.localScale = new Vector3(0, 0, 0);
        expIcon.transform.localScale = new Vector3(0, 0, 0);
        coinText.Text = string.Empty;
        expText.Text = string.Empty;

        questChara.StopAnim();
        clearBonusStartedFlag = false;
    }

    /// <summary>
    /// A broken vehicle stops here with the alert; MapResultShipping then runs only from
    /// VehicleBrokenOkEvent, using the stored shipping.
    /// </summary>
    public virtual void MapResult(ShippingModel.Shipping shipping)
    {
        this.shipping = shipping;
        if (VehicleBrokenCheck(shipping))
        {
            mapResultsAlertController.VehicleBroken();
        }
        else
        {
            MapResultShipping();
        }
    }

    /// <summary>
    /// The finish call and the quest fetch are chained. Response runs only after the quest has
    /// arrived, because the state methods read quest.type and quest.id. A null response shows the
    /// server error alert and goes no further.
    /// </summary>
    public virtual void MapResultShipping()
    {
        GameModels.shipping.CallFinish(shipping, new CallableAction<FinishResponse, Hashtable>(delegate(FinishResponse response, Hashtable hash) {
            if (response == null)
            {
                // エラー処理
                mapResultsAlertController.ServerError(hash);
            }
            else
            {
                GameModels.quest.CallGet(shipping.quest_id, new CallableAction<QuestModel.Quest>(delegate(QuestModel.Quest quest) {
                    this.quest = quest;
                    Response(response);
                }));
            }
        }));
    }

    /// <summary>
    /// Same finish-then-fetch chain for a relay, with no broken-vehicle check and no null-response
    /// branch.
    /// </summary>
    public virtual void MapResult(RelayModel.Claimable relay)
    {
        GameModels.relay.CallFinish(relay.id, new CallableAction<FinishResponse>(delegate(FinishResponse response) {
            GameModels.quest.CallGet(relay.quest_id, new CallableAction<QuestModel.Quest>(delegate(QuestModel.Quest quest) {
                this.quest = quest;
                Response(response);
            }));
        }));
    }

    /// <summary>
    /// Buys a bouquet for the quest, then reloads the quest and passes the purchase response
    /// through the same Response path as a finished delivery.
    /// </summary>
    public virtual void MapResult(QuestModel.Quest quest)
    {
        GameModels.quest.CallBuyBouquet(quest, new CallableAction<QuestModel.BouquetFinishResponse>(delegate(QuestModel.BouquetFinishResponse response) {
            GameModels.quest.CallGet(quest.id, new CallableAction<QuestModel.Quest>(delegate(QuestModel.Quest loadedQuest) {
                this.quest = loadedQuest;
                Response(response);
            }));
        }));
    }

    public virtual void Response(FinishResponse response)
    {
        // 配送済みは削除
        if (resultArr != null && resultArr.Count > 0)
            resultArr.RemoveAt(mapListResultsController.selectedIndex);

        is_quest_completed = response.is_quest_completed;
        is_first_complete = response.is_first_complete;

        open_spots = response.open_spots;
        open_areas = response.open_areas;

        normal_decorations = response.normal_decorations;
        special_decorations = response.special_decorations;

        reward_help_tickets = response.reward_help_tickets;
        help_tickets = response.help_tickets;

        reward_coin = response.reward_coin;
        coin = response.coin;

        reward_exp = response.reward_exp;
        exp = response.exp;

        level = response.level;
        max_gas = response.max_gas;
        gas = response.gas;

        open_vehicle_ids = response.open_vehicle_ids;

        // Clears the previous result's visuals before the chosen state sets up new ones.
        Format();

        // Partner quests skip the Done step and go straight to the stamped reward screen; every
        // other quest type starts at Done.
        if (quest.type == QuestModel.QuestType.PARTNER)
            PartnerState();
        else
            DoneState();
    }

    /// <summary>
    /// A level up without a delivery skips the result panel and opens the level-up view in
    /// ClearPanel. The next shield tap, in state "LevelupOnly", goes straight to GoToEnd.
    /// </summary>
    public virtual void MapResultLevelup(LevelUpResponse response)
    {
        reward_exp = response.reward_exp;
        exp = response.exp;

        reward_coin = response.reward_coin;
        coin = response.coin;

        level = response.level;
        max_gas = response.max_gas;
        gas = response.gas;

        open_vehicle_ids = response.open_vehicle_ids;

        levelupOnlyFlag = true;

        state = "LevelupOnly";
        clearController.OpenLevelUp(level);
        panels.BringIn("ClearPanel");
        naviPanels.BringIn("NaviResultPanel");
    }

    /// <summary>
    /// Stamps the reward screen, shows the coin and exp gains, and shows items if ItemGetCheck
    /// allows.
    /// </summary>
    public virtual void PartnerState()
    {
        state = "Partner";
        resultStampTF.gameObject.SetActiveRecursively(true);
        resultPic.PlayAnim("Partner");
        resultStamp.PlayAnim("GoodJob");
        SoundManager.SE("stamp");
        SoundManager.SE("cheer");
        AnimeUtil.Play(resultStampTF.gameObject, "StampAnime");
        AnimeUtil.Play(coinIcon.gameObject, "IconAnime");
        AnimeUtil.Play(expIcon.gameObject, "IconAnime");
        coinText.Text = "+" + FormatterUtil.comma(reward_coin);
        expText.Text = "+" + FormatterUtil.comma(reward_exp);

        if (ItemGetCheck())
            StartCoroutine_Auto(ItemGetView());

        GoToResult();
    }

    /// <summary>
    /// Shows the quest's cargo progress. A completed quest shows its completed cargoes and leaves
    /// the item display to the Normal or Expansion step; an unfinished quest shows its items here.
    /// </summary>
    public virtual void DoneState()
    {
        state = "Done";
        resultPic.PlayAnim("Done");

        targetQuest.gameObject.SetActiveRecursively(true);

        targetQuestController.SetQuest(quest);
        if (is_quest_completed)
        {
            targetQuestController.SetCargoesCompleted(quest);
        }
        else
        {
            targetQuestController.SetCargoes(quest, null);

            if (ItemGetCheck())
                StartCoroutine_Auto(ItemGetView());
        }

        GoToResult();
    }

    /// <summary>
    /// Reached only by a tap in state Done when the quest is completed and its type is NORMAL.
    /// </summary>
    public virtual void NormalState()
    {
        state = "Normal";
        resultStampTF.gameObject.SetActiveRecursively(true);
        questCharaTF.gameObject.SetActiveRecursively(true);
        targetQuest.gameObject.SetActiveRecursively(false);
        resultPic.PlayAnim("GoodJob");
        resultStamp.PlayAnim("GoodJob");
        SoundManager.SE("stamp");
        SoundManager.SE("cheer");
        AnimeUtil.Play(resultStampTF.gameObject, "StampAnime");
        AnimeUtil.Play(coinIcon.gameObject, "IconAnime");
        AnimeUtil.Play(expIcon.gameObject, "IconAnime");
        coinText.Text = "+" + FormatterUtil.comma(reward_coin);
        expText.Text = "+" + FormatterUtil.comma(reward_exp);
        // The enum name of city_type is used as the animation name, so each city type needs a
        // matching animation on the sprite.
        questChara.PlayAnim(quest.city_type.ToString());

        if (ItemGetCheck())
            StartCoroutine_Auto(ItemGetView());
    }

    /// <summary>
    /// Reached only by a tap in state Done when the quest is completed and its type is EXPANSION.
    /// It is like NormalState but has no quest character.
    /// </summary>
    public virtual void ExpansionState()
    {
        state = "Expansion";
        resultStampTF.gameObject.SetActiveRecursively(true);
        targetQuest.gameObject.SetActiveRecursively(false);
        resultPic.PlayAnim("Expansion");
        resultStamp.PlayAnim("Great");
        SoundManager.SE("stamp");
        SoundManager.SE("cheer");
        AnimeUtil.Play(resultStampTF.gameObject, "StampAnime");
        AnimeUtil.Play(coinIcon.gameObject, "IconAnime");
        AnimeUtil.Play(expIcon.gameObject, "IconAnime");
        coinText.Text = "+" + FormatterUtil.comma(reward_coin);
        expText.Text = "+" + FormatterUtil.comma(reward_exp);

        if (ItemGetCheck())
            StartCoroutine_Auto(ItemGetView());
    }

    public virtual void MapResultRetire(ShippingModel.Shipping shipping)
    {
        this.shipping = shipping;
        // Set before the check so that, if the alert appears, its OK button leads to Retire
        // instead of finishing.
        retireFlag = true;
        if (VehicleBrokenCheck(shipping))
        {
            mapResultsAlertController.VehicleBroken();
        }
        else
        {
            Retire();
        }
    }

    public virtual void Retire()
    {
        // No Response has run on this path, so Format alone resets the screen. The gains shown are
        // fixed at "+0", and no server call is made here.
        Format();
        state = "Retire";
        resultStampTF.gameObject.SetActiveRecursively(true);
        resultPic.PlayAnim("Retire");
        resultStamp.PlayAnim("Bad");
        SoundManager.SE("stamp");
        SoundManager.SE("voice_down");
        AnimeUtil.Play(resultStampTF.gameObject, "StampAnime");
        AnimeUtil.Play(coinIcon.gameObject, "IconAnime");
        AnimeUtil.Play(expIcon.gameObject, "IconAnime");
        coinText.Text = "+0";
        expText.Text = "+0";

        retireFlag = false;
        GoToResult();
    }

    public virtual bool VehicleBrokenCheck(ShippingModel.Shipping shipping)
    {
        var remaining = shipping.user_vehicle.remaining;
        // A remaining count of 0 or below counts as broken: 0 is broken, 1 is not.
        return remaining <= 0;
    }

    public virtual bool ItemGetCheck()
    {
        // Needs a non-null decoration array plus either at least one decoration or some help
        // tickets. For example, an empty array with reward_help_tickets 2 gives true, while a null
        // array gives false whatever the ticket count.
        return normal_decorations != null && (normal_decorations.Length > 0 || reward_help_tickets > 0);
    }

    public virtual IEnumerator ItemGetView()
    {
        // Fills the item list at once, then plays the item animation one second later; Format does
        // not stop this coroutine.
        listItemGetController.ListSet(normal_decorations, reward_help_tickets);
        yield return new WaitForSeconds(1);
        AnimeUtil.Play(itemGetTF.gameObject, "ItemGetAnime");
    }

    /// <summary>
    /// Each tap moves the result one step on. For example, with a completed NORMAL quest, one
    /// opened spot and a level up: Done goes to Normal, then ClearBonus sets UnlockSpotArea, and
    /// the next tap reaches NextLevelUp and OpenVehicleCheckDo.
    /// </summary>
    public virtual void ShieldButtonTap()
    {
        SoundManager.SE("select");
        switch (state)
        {
            case "Done":
                if (is_quest_completed)
                {
                    // A completed quest of any other type matches neither case, so state stays
                    // Done and the tap does nothing more.
                    switch (quest.type)
                    {
                        case QuestModel.QuestType.NORMAL:
                            NormalState();
                            break;
                        case QuestModel.QuestType.EXPANSION:
                            ExpansionState();
                            break;
                    }
                }
                else
                {
                    GoToEnd();
                }
                break;
            case "Normal":
            case "Expansion":
            case "Partner":
                TutorialController.EmptyState();
                if (is_quest_completed)
                {
                    // Unlocks come first. ClearBonus ends in LevelUpCheckDo on every path except
                    // the spot-or-area one, and a later tap in UnlockSpotArea also reaches it, so
                    // a level up still follows the unlocks.
                    if (UnlockSpotCheck() || UnlockAreaCheck() || UnlockSpecialDecoCheck())
                        StartCoroutine_Auto(ClearBonus());
                    else if (LevelUpCheck())
                        StartCoroutine_Auto(ClearLevel());
                    else
                        GoToEnd();
                }
                else
                {
                    GoToEnd();
                }
                break;
            case "Retire":
                GoToEnd();
                break;
            case "UnlockSpotArea":
                // Only the first special decoration is opened here, after which the level-up step
                // follows in the same tap.
                if (UnlockSpecialDecoCheck())
                    clearController.OpenSpecialDeco(special_decorations[0]);
                LevelUpCheckDo();
                break;
            // Set by LevelUpCheckDo, which calls ShieldButtonTap at once, so the level up opens in
            // the same tap with no extra press.
            case "NextLevelUp":
                clearController.OpenLevelUp(level);
                OpenVehicleCheckDo();
                break;
            case "UnlockVehicle":
                TutorialController.ShippingContinueState("11d");
	            // Shows only the first opened vehicle. The state stays UnlockVehicle, so a further
	            // tap repeats this case.
	            clearController.OpenVehicle(open_vehicle_ids[0]);
                lockKey.gameObject.SetActiveRecursively(false);
                naviPanels.BringIn("ButtonPanel");
                break;
            case "LevelupOnly":
                GoToEnd();
                break;
        }
    }

    public virtual bool UnlockSpotCheck()
    {
        return open_spots != null && open_spots.Length > 0;
    }

    public virtual bool UnlockAreaCheck()
    {
        return open_areas != null && open_areas.Length > 0;
    }

    public virtual bool UnlockSpecialDecoCheck()
    {
        return special_decorations != null && special_decorations.Length > 0;
    }

    public virtual bool LevelUpCheck()
    {
        return level != -1;
    }

    /// <summary>
    /// Either moves on to the level up or ends the sequence by hiding the lock key and bringing in
    /// the navigation's ButtonPanel.
    /// </summary>
    public virtual void LevelUpCheckDo()
    {
        if (LevelUpCheck())
        {
            state = "NextLevelUp";
            ShieldButtonTap();
        }
        else
        {
            TutorialController.ShippingContinueState("11d");
            lockKey.gameObject.SetActiveRecursively(false);
            naviPanels.BringIn("ButtonPanel");
        }
    }

    public virtual bool OpenVehicleCheck()
    {
        return open_vehicle_ids != null && open_vehicle_ids.Length > 0;
    }

    /// <summary>
    /// With vehicles to show, it only sets the state, so the vehicle appears on the next tap.
    /// Otherwise it ends the sequence the same way LevelUpCheckDo does.
    /// </summary>
    public virtual void OpenVehicleCheckDo()
    {
        if (OpenVehicleCheck())
        {
            state = "UnlockVehicle";
        }
        else
        {
            TutorialController.ShippingContinueState("11d");
            lockKey.gameObject.SetActiveRecursively(false);
            naviPanels.BringIn("ButtonPanel");
        }
    }

    /// <summary>
    /// The flag makes repeated taps during the waits start this sequence only once per result
    /// (Format clears it). The 0.5 second wait lets the dismissed panel leave before ClearPanel is brought
    /// in, and the 1 second wait lets the title play before the first unlock.
    /// </summary>
    public virtual IEnumerator ClearBonus()
    {
        // Applies this once-per-result rule before any waits or panel changes in this coroutine.
        if (clearBonusStartedFlag)
            yield break;
        clearBonusStartedFlag = true;

        TutorialController.ShippingContinueState("11c");
        CommonGUIController.GasCashSwitch(true);
        panels.Dismiss();
        yield return new WaitForSeconds(0.5f);
        panels.BringIn("ClearPanel");
        clearController.OpenTitle();
        yield return new WaitForSeconds(1);

        // Either unlock leads here, but only open_spots[0] is passed to the panel; an area with no
        // spot leaves the title up until the next tap.
        if (UnlockSpotCheck() || UnlockAreaCheck())
        {
            // This state sends the next tap to the special-decoration and level-up step.
            state = "UnlockSpotArea";
            if (UnlockSpotCheck())
                clearController.OpenSpotArea(open_spots[0]);
        }
        else if (UnlockSpecialDecoCheck())
        {
            clearController.OpenSpecialDeco(special_decorations[0]);
            LevelUpCheckDo();
        }
        else
        {
            LevelUpCheckDo();
        }
    }

    /// <summary>
    /// Used when a completed quest opened nothing. It shows no title, sets no start flag, and goes
    /// to the level-up step after the half-second panel change.
    /// </summary>
    public virtual IEnumerator ClearLevel()
    {
        CommonGUIController.GasCashSwitch(true);
        panels.Dismiss();
        yield return new WaitForSeconds(0.5f);

        panels.BringIn("ClearPanel");
        LevelUpCheckDo();
    }

    /// <summary>
    /// Logs in first and posts only when login succeeds. The message is "No.", the quest id and "
    /// completed!", followed by W72 indexed by the user's language. A failed post leaves the button
    /// enabled.
    /// </summary>
    public virtual void TwitterButtonTap()
    {
        SoundManager.SE("select");
        Twitter.login(delegate(object err) {
            if (err != null)
            {
                Debug.LogError("Twitter login error: " + err);
            }
            else
            {
                string mesg = "No." + quest.id + " completed!" + WordManager.W72[GameModels.user.Language()];
                Twitter.postActivity(mesg, delegate(string postErr) {
                    if (postErr != null)
                        return;

                    // Twitter ボタンを押せなくする
                    twitterButton.controlIsEnabled = false;
                });
            }
        });
    }

    /// <summary>
    /// Same flow as the Twitter button, using W73 for the message and disabling the Facebook button
    /// after a successful post.
    /// </summary>
    public virtual void FacebookButtonTap()
    {
        SoundManager.SE("select");
        Facebook.login(delegate(string err, object data) {
            if (err != null)
            {
                Debug.LogError("Facebook login error: " + err);
            }
            else
            {
                string mesg = "No." + quest.id + " completed!" + WordManager.W73[GameModels.user.Language()];
                Facebook.postActivity(mesg, delegate(string postErr, string postMessage) {
                    if (postErr != null)
                        return;

                    // Facebook ボタンを押せなくする
                    facebookButton.controlIsEnabled = false;
                });
            }
        });
    }

    public virtual void OkButtonTap()
    {
        SoundManager.SE("select");
        GoToEnd();
    }

    /// <summary>
    /// Goes back to the list while results remain, otherwise ends the result flow.
    /// </summary>
    public virtual void ListCheck()
    {
        if (resultArr != null && resultArr.Count > 0)
            MapListBackTo();
        else
            GoToEnd();
    }

    public virtual void GoToList()
    {
        panels.BringIn("MapListPanel");
        naviPanels.BringIn("NaviListPanel");
    }

    public virtual void GoToResult()
    {
        TutorialController.ShippingContinueState("11b");
        panels.BringIn("MapResultPanel");
        naviPanels.BringIn("NaviResultPanel");
    }

    public virtual void GoToEnd()
    {
        // Only during a continuing shipping tutorial is the tutorial result recorded and moved to
        // the decoration step.
        if (TutorialController.FinishCheck("TutorialShipping") && TutorialController.GetContinue())
        {
            TutorialController.SetResult(true);
            TutorialController.DecoState("12");
        }

        // Resets all four sub-controllers, including this object's own listener, before the panels
        // leave.
        EventDispatcher.dispatchEvent("MapResultsFormatEvent", true);
        panels.Dismiss();
        naviPanels.Dismiss();
        // Exactly one branch runs. A level-up-only result returns to the map top, an area unlock
        // changes scene without sending the spot or decoration events, and otherwise one event
        // goes out per opened spot and per special decoration before the map top.
        if (levelupOnlyFlag)
        {
            if (GameModels.IsPartnerMap())
                EventDispatcher.dispatchEvent("MapTopEvent", "RESULTS_PARTNER");
            else
                EventDispatcher.dispatchEvent("MapTopEvent", "RESULTS");
            levelupOnlyFlag = false;
        }
        else if (UnlockAreaCheck())
            SceneController.MapToContinent();
        else
        {
            if (UnlockSpotCheck())
            {
                // One event per entry: for example, open_spots {3, 7} sends two
                // MapSpotUpgradeEvent events, with 3 and then 7.
                for (int i = 0; i < open_spots.Length; i++)
                {
	                EventDispatcher.dispatchEvent("MapSpotUpgradeEvent", open_spots[i]);
                }
            }
            if (UnlockSpecialDecoCheck())
            {
                for (int i = 0; i < special_decorations.Length; i++)
                {
	                EventDispatcher.dispatchEvent("MapDecorationGet", special_decorations[i]);
                }
            }
            EventDispatcher.dispatchEvent("MapTopEvent", "RESULTS");
        }
    }

    public virtual void BackToList()
    {
        panels.BringIn("MapListPanel", UIPanelManager.MENU_DIRECTION.Backwards);
        naviPanels.BringIn("NaviListPanel", UIPanelManager.MENU_DIRECTION.Backwards);
    }

    /// <summary>
    /// Leaves without advancing anything: it resets the sub-controllers, slides both panel managers
    /// out backwards, and returns to the map top with "RESULTS".
    /// </summary>
    public virtual void BackToTop()
    {
        SoundManager.SE("cancel_back");
        EventDispatcher.dispatchEvent("MapResultsFormatEvent", true);
        panels.Dismiss(UIPanelManager.MENU_DIRECTION.Backwards);
        naviPanels.Dismiss(UIPanelManager.MENU_DIRECTION.Backwards);
        EventDispatcher.dispatchEvent("MapTopEvent", "RESULTS");
    }

    public virtual void Main()
    {
    }
}
