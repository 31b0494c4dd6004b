/*
 * Fills the cheer list shown while a shipping is transporting, with one row per ShippingCheer
 * passed to the DetailCheerItemController on its list item. The arrows are shown when there is at
 * least one cheer, and the noCheering marker when there is none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;
using static ShippingModel;

[Serializable]
public class CheerListTransportingController : BaseList
{
    public Transform arrows = null;
    public Transform noCheering = null;
    private UIListItemContainer item = null;
    private DetailCheerItemController detailCheerItemController = null;

    public virtual void Awake()
    {
        arrows.gameObject.SetActiveRecursively(false);
        noCheering.gameObject.active = false;
    }

    public virtual void ListSet(Shipping shipping)
    {
        base.ListSet();
        UIManager.instance.LockInput();

        // Both indicators are hidden again first, so a repeated call starts from the same state as
        // after Awake.
        arrows.gameObject.SetActiveRecursively(false);
        noCheering.gameObject.active = false;

        List<ShippingCheer> cheers = shipping.cheers;
        if (cheers.Count > 0) {
            foreach (ShippingCheer cheer in cheers)
            {
                // Each cheer gets a new item; the item field keeps only the last one.
                this.item = (UIListItemContainer)this.list.CreateItem(this.listItem);
                Transform controllerChild = this.item.transform.Find("DetailCheerItemController");
                detailCheerItemController = (DetailCheerItemController)controllerChild.GetComponent("DetailCheerItemController");
                detailCheerItemController.ItemSet(cheer);
            }

            arrows.gameObject.SetActiveRecursively(true);
        } else {
            noCheering.gameObject.active = true;
        }

        UIManager.instance.UnlockInput();
    }

    // オーバーライドしてエラー回避
    public virtual void Main()
    {

    }
}
