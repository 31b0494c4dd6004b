/*
 * Fills the map's results list from a mixed ArrayList, keeping the list's order. Each Shipping
 * gets a listItem row set up by MapListQuestItemController, and each Claimable gets a
 * relayListItem row set up by MapListPartnerQuestItemController, both in Results mode.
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
public class MapListResultsController : BaseList
{
    /// <summary>
    /// Prefab for Claimable rows; the inherited listItem is used for Shipping rows.
    /// </summary>
    public GameObject relayListItem = null;
    private UIListItemContainer item = null;
    private MapListQuestItemController mapListQuestItemController = null;
    private MapListPartnerQuestItemController mapListPartnerQuestItemController = null;

    public virtual void ListSet(ArrayList data)
    {
        base.ListSet();
        UIManager.instance.LockInput();

        int count = data.Count;
        for (var i = 0; i < count; i = checked(i + 1))
        {
            // The exact runtime type is compared, so subclasses of Shipping or Claimable, and
            // elements of any other type, get no row.
            var thisType = data[i].GetType();
            if (thisType == typeof(Shipping)) {
                var shipping = data[i] as Shipping;
                this.item = (UIListItemContainer)this.list.CreateItem(this.listItem);
                Transform controllerChild = this.item.transform.Find("MapListQuestItemController");
                mapListQuestItemController = (MapListQuestItemController)controllerChild.GetComponent("MapListQuestItemController");
                mapListQuestItemController.ItemSet(shipping, MapListQuestItemController.ListType.Results);
            } else if (thisType == typeof(Claimable)) {
                var model = data[i] as Claimable;
                this.item = (UIListItemContainer)this.list.CreateItem(this.relayListItem);
                Transform controllerChild = this.item.transform.Find("MapListPartnerQuestItemController");
                mapListPartnerQuestItemController = (MapListPartnerQuestItemController)controllerChild.GetComponent("MapListPartnerQuestItemController");
                mapListPartnerQuestItemController.ItemSet(model, MapListPartnerQuestItemController.ListType.Results);
            }
        }

        UIManager.instance.UnlockInput();
    }

    // オーバーライドしてエラー回避
    public virtual void Main()
    {

    }
}
