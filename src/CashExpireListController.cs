/*
 * Fills the list with currency expiry entries requested from the user settings model, one row per
 * entry, and writes the first and last entries' dates into the from and to texts. Input is locked
 * before the request and unlocked only inside its callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;

public class CashExpireListController : BaseList
{
    public SpriteText fromText;
    public SpriteText toText;
    private UIListItemContainer item;
    private CashExpireItemController cashExpireItemController;

    public override void ListSet()
    {
        base.ListSet();
        
        // 操作禁止
        UIManager.instance.LockInput();

        GameModels.user_setting.CallCashExpirations(new CallableAction<List<UserSettingModel.Expiration>>((List<UserSettingModel.Expiration> data) =>
        {
            int length = data.Count;
            for (var i = 0; i < length; i++)
            {
                item = list.CreateItem(listItem) as UIListItemContainer;
                // Each new row's child controller is found by name, and the item and controller
                // fields are overwritten on every pass, so only the last row stays referenced.
                cashExpireItemController = item.transform.Find("CashExpireItemController").GetComponent("CashExpireItemController") as CashExpireItemController;

                cashExpireItemController.ItemSet(data[i]);

                DateTime date = data[i].date;
                string month = date.Month.ToString();

                // With one entry both the from and to texts get the same date; with none, neither
                // text changes.
                if (i == 0)
                    fromText.Text = MonthUtil.ConvertName(month) + date.ToString(".dd,yyyy");
                // The from and to dates are taken by list position, not compared, so the order of
                // the returned entries decides the range shown.
                if (i == length - 1)
                    toText.Text = MonthUtil.ConvertName(month) + date.ToString(".dd,yyyy");
            }
            
            // 操作許可
            UIManager.instance.UnlockInput();
        }));
    }

    public virtual void Main()
    {
    }
}
