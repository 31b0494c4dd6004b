using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;

public class GasListController : BaseList
{
    private UIListItemContainer item;
    private GasItemController gasItemController;

    public override void ListSet()
    {
        base.ListSet();

        // 操作禁止
        UIManager.instance.LockInput();

        GameModels.company.CallListGas(new CallableAction<Hashtable>((Hashtable data) =>
        {
            // Items come back as an ArrayList of tables; a failed reply has no "items" and lists
            // none, so the input is allowed again and the store can be closed and asked again.
            ArrayList listParam = (data["items"] as ArrayList) ?? new ArrayList();

            for (int i = 0; i < listParam.Count; i++)
            {

                item = list.CreateItem(listItem) as UIListItemContainer;
                gasItemController = item.transform.Find("GasItemController").GetComponent("GasItemController") as GasItemController;

                Hashtable param = (Hashtable)listParam[i];

                Hashtable prm = new Hashtable();
                // The thumbnail index is the row position, so the server's item order decides
                // which icon each row shows.
                prm.Add("iconIndex", i);             // ガソリンのサムネイル番号
                prm.Add("gas", param["gas"]);        // 内容量
                prm.Add("cash", param["cash"]);      // 費用

                // 設定
                gasItemController.ItemSet(prm);
            }

            // 操作許可
            UIManager.instance.UnlockInput();
        }));
    }

    public virtual void Main()
    {
    }
}
