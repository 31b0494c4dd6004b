/*
 * Fills a UI list with one row per helpable partner, as a coroutine. ListSet resets the list
 * through the base class, then for each partner creates a row from the listItem prefab, finds its
 * MapListPartnerItemController child and passes the partner to that controller's ItemSet. Awake
 * hides the empty-list object first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;
using static QuestModel;
using static PartnerModel;

[Serializable]
public class MapListPartnerController : BaseList
{
    public Transform emptyListObject = null;
    private UIListItemContainer item = null;
    private MapListPartnerItemController mapListPartnerItemController = null;

    public virtual void Awake()
    {
        emptyListObject.gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Nothing runs, not even base.ListSet, until the caller starts the returned enumerator, such
    /// as with StartCoroutine.
    /// </summary>
    public virtual IEnumerator ListSet(
        Quest quest,
        List<HelpablePartner> partners
    )
    {
        // Rows are added one per frame, so a long partner list does not stall a single frame;
        // quest is not used here.
        base.ListSet();

        foreach (HelpablePartner partner in partners)
        {
            this.item = (UIListItemContainer)this.list.CreateItem(this.listItem);
            Transform controllerChild = this.item.transform.Find("MapListPartnerItemController");
            mapListPartnerItemController = (MapListPartnerItemController)controllerChild.GetComponent("MapListPartnerItemController");
            mapListPartnerItemController.ItemSet(partner);
            yield return new WaitForEndOfFrame();
        }
    }

    // オーバーライドしてエラー回避
    public virtual void Main()
    {

    }
}
