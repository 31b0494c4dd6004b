/*
 * Fills one list row for a partner-quest claim and reports taps on it. OnEnable caches the
 * UIListItemContainer on the parent object, and ItemSet finds that container's children by name,
 * so ItemSet works only after OnEnable has run. Once a claim is stored, each later OnEnable draws
 * the row again from it. ItemSet writes the quest-type label and, for partner quests, shows either
 * a finished badge or a progress count by changing the depth of two overlapping texts.
 * SelectButtonTap sends the stored claim through EventDispatcher under an event chosen by
 * listType.
 */
using System;
using System.Collections;

using Boo.Lang.Runtime;

using static RelayModel;
using static QuestModel;

using UnityRuntimeServices = UnityScript.Lang.UnityRuntimeServices;

[Serializable]
public class MapListPartnerQuestItemController : UnityEngine.MonoBehaviour
{
    private UIListItemContainer item;
    [UnityEngine.HideInInspector] public Claimable itemData;
    [UnityEngine.HideInInspector] public ListType listType;
    //==================================================
    // Custom Methods
    //==================================================
    public virtual void OnEnable() 
    {
        UnityEngine.GameObject parent = transform.parent.gameObject; 
        item = parent.GetComponent("UIListItemContainer") as UIListItemContainer;
        // Nothing is drawn until ItemSet has stored a claim; after that, each re-enable repeats
        // the same drawing.
        if(itemData == null) return;
        ItemSet(itemData, listType);
    }
    //
    public virtual void ItemSet(Claimable relay, ListType listType)
    {
        itemData = relay;
        this.listType = listType;
        // The claim and list type are kept even when the id is empty, so a tap still dispatches
        // them, but no child of the row is touched.
        if(relay.id == string.Empty) return;
		//
		PackedSprite icon = item.transform.Find("Icon").GetComponent<PackedSprite>();
		UnityEngine.Transform iconTrack = item.transform.Find("PartnerIcon");
		UnityEngine.Transform timeLabel = item.transform.Find("TimeIcon");
		UnityEngine.Transform timeText = item.transform.Find("TimeText");
        // The progress count is written to the same "TimeText" child that timeText points to.
        SpriteText mileageText = item.transform.Find("TimeText").GetComponent<SpriteText>();
        SpriteText doneText = item.transform.Find("FinishText").GetComponent<SpriteText>();
        UnityEngine.Transform completeIcon = item.transform.Find("FinishedBack");
        SpriteText questTypeText = item.transform.Find("QuestTypeText").GetComponent<SpriteText>();
		
        QuestType questType = relay.quest.type;
        if(questType == QuestType.NORMAL) {
            questTypeText.Text = "QUEST";
        }
        else if(questType == QuestType.EXPANSION) {
            questTypeText.Text = "EXPANSION QUEST";
        }
        else if(questType == QuestType.PARTNER) {
            questTypeText.Text = "PARTNER QUEST";
        }

		// These are the default depths for every quest type; the partner branch below may swap the
		// two texts.
		ChangeZ(iconTrack, -2);
		ChangeZ(timeLabel, 1);
		ChangeZ(doneText.transform, -2);
		ChangeZ(mileageText.transform, 1);
		if(relay.quest.type == QuestType.PARTNER) {
		    icon.PlayAnim("Icon", 0);
		    // One is taken from the remaining count before the check. For example, rest 4 and
		    // total 10 give rest 3 and the text "7 / 10", while a rest of 1 becomes 0 and counts
		    // as finished.
		    int rest = relay.quest.cargoes_task[0].rest - 1;
		    int total = relay.quest.cargoes_task[0].total;
		    if(rest <= 0) {
		        completeIcon.gameObject.active = true;
                ChangeZ(doneText.transform, -2);
                ChangeZ(mileageText.transform, 1);
            }
            else {
                completeIcon.gameObject.active = false;
                mileageText.Text = FormatterUtil.comma(total - rest) + " / " + FormatterUtil.comma(total); 
                ChangeZ(doneText.transform, 1);
                ChangeZ(mileageText.transform, -2);
            }
            timeLabel.gameObject.active = false;
        }
    }
    //
    public virtual void SelectButtonTap() 
    {
        SoundManager.SE("select");
		Hashtable table = new Boo.Lang.Hash();
		table.Add("value", itemData);
        // Only WIP and Results send an event, with the claim under the "value" key; Transporting
        // and any other value only play the sound.
        switch(listType) {
            case ListType.WIP:
                EventDispatcher.dispatchEvent("WipListSelectedEvent", table);
                break;
            case ListType.Results:
                EventDispatcher.dispatchEvent("ResultListSelectedEvent", table);
                break;
            case ListType.Transporting:
                break;
            default:
                break;
        }
    }
    //
    public virtual void ChangeZ(UnityEngine.Transform target, int z) 
    {
        // Only the depth changes; x and y are kept, and z is set to the given whole number.
        target.transform.localPosition = new UnityEngine.Vector3(target.transform.localPosition.x, target.transform.localPosition.y, z);
    }
    // 
    public virtual void Main() {}
    //
    [Serializable]
    public enum ListType 
    {
        WIP = 0,
        Results = 1,
        Transporting = 2
    }
}
