/*
 * Builds the cash store list: ListSet adds one row per entry in listModel and gives each row's
 * CashItemController its CashListModel, with input locked while the rows are created.
 */
using UnityEngine;
using Boo.Lang.Runtime;

public class CashListModel
{
    // キャッシュサムネイルの画像
    public int iconIndex;
    // キャッシュの個数
    public int cash;

    public CashListModel()
    {
    }
}

public class CashListController : BaseList
{
    private UIListItemContainer item;
    private CashItemController cashItemController;
    public CashListModel[] listModel;

    public override void ListSet()
    {
        base.ListSet();
        // 操作禁止
        UIManager.instance.LockInput();

        // listModel must be assigned before ListSet is called; when it is empty, no rows are
        // added.
        for (int i = 0; i < listModel.Length; i++)
        {
            item = list.CreateItem(listItem) as UIListItemContainer;
            cashItemController = item.transform.Find("CashItemController").GetComponent("CashItemController") as CashItemController;

            cashItemController.ItemSet(listModel[i]);
        }

        // 操作許可
        UIManager.instance.UnlockInput();
    }

    public virtual void Main()
    {
    }
}
