/*
 * Builds the cargo rows for a shipping in progress. It asks ShippingToQuest for the shipping's
 * active quest, and when the callback arrives it merges the quest's cargo tasks with the
 * shipping's loaded cargo into one Hashtable per cargo id. It then creates one list item per row
 * and hands the row to that item's DetailCargoItemController. Input stays locked from the request
 * until the callback has filled the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Hash = Boo.Lang.Hash;
using UnityEngine;
using UnityScript.Lang;
using static ShippingModel;

[Serializable]
public class CargoListWIPController : BaseList
{
    /// <summary>
    /// Holds the most recently created list item; each row overwrites it.
    /// </summary>
    private UIListItemContainer item = null;
    private DetailCargoItemController detailCargoItemController = null;

    public CargoListWIPController()
    {
    }

    public virtual void ListSet(Shipping shipping)
    {
        base.ListSet();
        // The matching UnlockInput is at the end of the callback, so input stays blocked while the
        // active quest is being fetched.
        UIManager.instance.LockInput();
        ShippingToQuest.GetActiveQuest(
            shipping,
            new CallableAction<QuestModel.ActiveQuest>(delegate(QuestModel.ActiveQuest activeQuest)
            {
                List<Hashtable> rows = new List<Hashtable>();

                int count = activeQuest.cargoes_task.Count;
                for (var i = 0; i < count; i = checked(i + 1))
                {
                    var cargoId = activeQuest.cargoes_task[i].id;
                    var rest = activeQuest.cargoes_task[i].rest;
                    var isFinished = activeQuest.cargoes_task[i].finish_flag;
                    var total_num = activeQuest.cargoes[cargoId];

                    // init
                    var spot = 0;
                    var num = 0;
                    var weight = 0;

                    List<ShippingCargo> cargoes = shipping.cargoes;
                    int cargoesCount = cargoes.Count;
                    // Sums num over every shipping cargo whose id matches the task, while spot and
                    // weight come from the last match. Example: entries for id 3 with num 2 and 5
                    // give num 7. checked throws OverflowException rather than wrapping.
                    for (var j = 0; j < cargoesCount; j = checked(j + 1))
                    {
                        if (cargoId == cargoes[j].id) {
                            spot = cargoes[j].spot;
                            num = checked(num + cargoes[j].num);
                            weight = cargoes[j].weight;
                        }
                    }

                    // A task with no matching cargo (num 0) gets no row.
                    if (num > 0) {
                        var row = new Hash();
                        row.Add("spot", spot);
                        row.Add("id", cargoId);
                        row.Add("num", num);
                        row.Add("weight", weight);
                        rows.Add(row);
                    }
                }

                int rowCount = rows.Count;
                for (var i = 0; i < rowCount; i = checked(i + 1))
                {
                    this.item = (UIListItemContainer)this.list.CreateItem(this.listItem);
                    Transform controllerChild = this.item.transform.Find("DetailCargoItemController");
                    detailCargoItemController = (DetailCargoItemController)controllerChild.GetComponent("DetailCargoItemController");
                    detailCargoItemController.ItemSet(rows[i]);
                }

                UIManager.instance.UnlockInput();
            }
        ));
    }

    // オーバーライドしてエラー回避
    public virtual void Main()
    {

    }
}
