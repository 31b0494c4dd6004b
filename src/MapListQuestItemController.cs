/*
 * Draws one list row for a shipping and keeps its countdown current. OnEnable caches the parent
 * UIListItemContainer that ItemSet searches by child name, then draws again any shipping already
 * stored. ItemSet picks the vehicle icon from the current segment, writes the quest-type label and
 * shows either a finished state or a running state. A running row starts a once-a-second
 * TimeTextUpdate that rewrites the remaining time; when that time reaches zero, it stops itself
 * and calls ItemSet again. SelectButtonTap sends the shipping through EventDispatcher under an
 * event chosen by listType.
 */
using System;
using System.Collections;

using Boo.Lang.Runtime;

using static ShippingModel;
using static QuestModel;

using UnityRuntimeServices = UnityScript.Lang.UnityRuntimeServices;

[Serializable]
public class MapListQuestItemController : UnityEngine.MonoBehaviour
{
    private UIListItemContainer item;
    [UnityEngine.HideInInspector] public Shipping itemData;
    [UnityEngine.HideInInspector] public ListType listType;
    private SpriteText timeText;
    //==================================================
    // Custom Methods
    //==================================================
    public virtual void OnEnable() 
    {
        UnityEngine.GameObject parent = transform.parent.gameObject; 
        item = parent.GetComponent("UIListItemContainer") as UIListItemContainer;
        if(itemData == null) return;
        ItemSet(itemData, listType);
    }
    //
    public virtual void ItemSet(Shipping shipping, ListType listType)
    {
        itemData = shipping;
        this.listType = listType; 
        // With an empty id the shipping is still stored for taps, but nothing is drawn and no
        // timer starts.
        if(shipping.id == string.Empty) return;
		//
		PackedSprite icon = item.transform.Find("Icon").GetComponent<PackedSprite>();
		UnityEngine.Transform iconTrack = item.transform.Find("IconTrack");
		UnityEngine.Transform timeLabel = item.transform.Find("TimeLabel");
		// This is kept in a field because TimeTextUpdate writes to it after ItemSet has returned.
		timeText = item.transform.Find("TimeText").GetComponent<SpriteText>();
        SpriteText mileageText = item.transform.Find("DoneText").GetComponent<SpriteText>();
        SpriteText doneText = item.transform.Find("FinishText").GetComponent<SpriteText>();
        int lastTime = checked((int)shipping.GetLastTime());
        UnityEngine.Transform completeIcon = item.transform.Find("FinishedBack");
        SpriteText questTypeText = item.transform.Find("QuestTypeText").GetComponent<SpriteText>();
        PackedSprite statusIcon = item.transform.Find("StatusIcon").GetComponent<PackedSprite>();
		
		SegmentType type = shipping.GetCurrentSegment().type;
		// The icon is shown again first because the ROAD branch hides it; otherwise a row drawn
		// again for another segment type would keep a hidden icon.
		icon.transform.gameObject.active = true;
        if(type == SegmentType.ROAD) {
		    // Old track sprites are removed before a new one is added, so repeated calls leave a
		    // single sprite under IconTrack. Destroy takes effect at the end of the frame, which
		    // lets this loop walk the children it is removing.
		    foreach(UnityEngine.Transform tran in iconTrack.transform) {
                UnityEngine.Object.Destroy(tran.gameObject);
            }
            UnityEngine.GameObject trackObj = GameObjectUtil.InstantiateSpriteFromPath("Images/Vehicles/Track/" + shipping.user_vehicle.vehicle_id, new UnityEngine.Vector3(0,0,0), iconTrack, "GUI");
	        trackObj.transform.localScale = new UnityEngine.Vector3(0.3f, 0.3f, 0.3f);
	        icon.transform.gameObject.active = false;
        }
        else if(type == SegmentType.TRAIN) {
            // Train, ship and air use frames 0, 1 and 2 of the "Icon" animation.
            icon.PlayAnim("Icon", 0);
        }
        else if(type == SegmentType.SHIP) {
            icon.PlayAnim("Icon", 1);
        }
        else if(type == SegmentType.AIR) {
            icon.PlayAnim("Icon", 2);
        }

        QuestType questType = shipping.GetQuestType();
        if(questType == QuestType.NORMAL) {
            questTypeText.Text = "QUEST";
        }
        else if(questType == QuestType.EXPANSION) {
            questTypeText.Text = "EXPANSION QUEST";
        }
        else if(questType == QuestType.PARTNER) {
            questTypeText.Text = "PARTNER QUEST";
        }
        
        // A completed or transferred shipping gets no timer. IsCompleteShipping then decides
        // whether FinishText or DoneText moves to depth -2 while the other goes to 1.
        if(shipping.is_completed || shipping.is_transferred) {
            TutorialController.ShippingContinueState("11");
            ChangeZ(timeLabel.transform, 1);
            completeIcon.gameObject.active = true;
            ChangeZ(timeLabel.transform, 1);
            ChangeZ(timeText.transform, 1);
            // ミッション完了済み WIP
            if(GameModels.quest.IsCompleteShipping(shipping)) {
                ChangeZ(doneText.transform, -2);
                ChangeZ(mileageText.transform, 1);
            }
            else {
                ChangeZ(doneText.transform, 1);
                ChangeZ(mileageText.transform, -2);
            }
            statusIcon.PlayAnim("Status", 1);
        }
        else {
            // For a running shipping both texts sit at depth 1, and TimeTextUpdate is called now
            // and then once every second.
            completeIcon.gameObject.active = false;
            ChangeZ(mileageText.transform, 1);
            ChangeZ(doneText.transform, 1);
            InvokeRepeating("TimeTextUpdate", 0, 1);
            statusIcon.PlayAnim("Status", 0);
        }
	}

    public virtual void TimeTextUpdate() 
    {
        // The checked cast throws OverflowException if the remaining time does not fit in an int.
        if(itemData != null) {
            int time = checked((int)itemData.GetLastTime());
            if(time > 0) {
                timeText.Text = TimeUtil.SecondsToString(time);
            }
            else {
                // The repeat is stopped before ItemSet runs because ItemSet starts a new repeat if
                // the shipping is still not completed. For example, time 0 with is_completed now
                // set draws the row as finished with no timer.
                CancelInvoke("TimeTextUpdate");
                ItemSet(itemData, listType);
            }
        }
    }

    public virtual void SelectButtonTap() 
    {
        SoundManager.SE("select");
		Hashtable table = new Boo.Lang.Hash();
		table.Add("value", itemData);
        // Each list type sends its own event, with the shipping under the "value" key.
        switch(listType) {
            case ListType.WIP:
                EventDispatcher.dispatchEvent("WipListSelectedEvent", table);
                break;
            case ListType.Results:
                EventDispatcher.dispatchEvent("ResultListSelectedEvent", table);
                break;
            case ListType.Transporting:
                EventDispatcher.dispatchEvent("TransportingListSelectedEvent", table);
                break;
            default:
                break;
        }
    }
    //
    public virtual void ChangeZ(UnityEngine.Transform target, int z) 
    {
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
