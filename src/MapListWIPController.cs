/*
 * Fills the work-in-progress map list from the current user's data. Claimable relay offers come
 * first, each getting a relayListItem row in WIP mode, followed by the user's shippings, each
 * getting a listItem row in WIP mode. Unlike the other lists it takes no argument and reads
 * GameModels.user directly.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;
using static QuestModel;
using static PartnerModel;
using static RelayModel;
using static ShippingModel;

[Serializable]
public class MapListWIPController : BaseList
{
    public GameObject relayListItem = null;
    private UIListItemContainer item = null;
    private MapListQuestItemController mapListQuestItemController = null;
    private MapListPartnerQuestItemController mapListPartnerQuestItemController = null;

    public override void ListSet()
    {
        base.ListSet();
        UIManager.instance.LockInput();

        // Partner quests are created before quests, so their rows come first in creation order.
        PartnerQuestListSet();
        QuestListSet();

        UIManager.instance.UnlockInput();
    }

    public virtual void PartnerQuestListSet()
    {
        var claimableOffers = GameModels.user.ClaimableOffers();
        if (claimableOffers.Count > 0) {
            // One row per offer; the string key only selects the Claimable that the row displays.
            foreach (string thisId in claimableOffers.Keys)
            {
                RelayModel.Claimable model = claimableOffers[thisId];
                this.item = (UIListItemContainer)this.list.CreateItem(this.relayListItem);
                Transform controllerChild = this.item.transform.Find("MapListPartnerQuestItemController");
                mapListPartnerQuestItemController = (MapListPartnerQuestItemController)controllerChild.GetComponent("MapListPartnerQuestItemController");
                mapListPartnerQuestItemController.ItemSet(model, MapListPartnerQuestItemController.ListType.WIP);
            }
        }
    }

    public virtual void QuestListSet()
    {
        var shippings = GameModels.user.Shippings();
        int shippingsCount = shippings.Count;
        if (shippingsCount > 0)
        {
            // One row per shipping, looked up by its string key and shown in WIP mode.
            foreach (string thisId in shippings.Keys)
            {
                Shipping shipping = shippings[thisId];
                this.item = (UIListItemContainer)this.list.CreateItem(this.listItem);
                Transform controllerChild = this.item.transform.Find("MapListQuestItemController");
                mapListQuestItemController = (MapListQuestItemController)controllerChild.GetComponent("MapListQuestItemController");
                mapListQuestItemController.ItemSet(shipping, MapListQuestItemController.ListType.WIP);
            }
        }
    }

    /// <summary>
    /// Same delayed re-layout as the transporting list: once started as a coroutine, it waits 0.5 s
    /// and then repositions the items.
    /// </summary>
    public virtual IEnumerator Review()
    {
        yield return new WaitForSeconds(0.5f);
        list.PositionItems();
    }

    // オーバーライドしてエラー回避
    public virtual void Main()
    {

    }
}
