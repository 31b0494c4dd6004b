/*
 * Fills the transporting list with one MapListQuestItemController row per Shipping in Transporting
 * mode, and can redo the list layout half a second later.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;
using static ShippingModel;

[Serializable]
public class MapListTransportingController : BaseList
{
    private UIListItemContainer item = null;
    private MapListQuestItemController mapListQuestItemController = null;

    public virtual void ListSet(ArrayList data)
    {
        base.ListSet();
        UIManager.instance.LockInput();

        int count = data.Count;
        for (var i = 0; i < count; i = checked(i + 1))
        {
            // Every element must be a Shipping; any other type makes the cast throw
            // InvalidCastException.
            Shipping shipping = (Shipping)data[i];
            this.item = (UIListItemContainer)this.list.CreateItem(this.listItem);

            Transform controllerChild = this.item.transform.Find("MapListQuestItemController");
            mapListQuestItemController = (MapListQuestItemController)controllerChild.GetComponent("MapListQuestItemController");
            mapListQuestItemController.ItemSet(shipping, MapListQuestItemController.ListType.Transporting);
        }

        UIManager.instance.UnlockInput();
    }

    /// <summary>
    /// Runs as a coroutine, so it must be started with StartCoroutine. It waits 0.5 s and then asks
    /// the list to position its items again.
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
