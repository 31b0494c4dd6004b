/*
 * Shows one cash expiration entry in a list row: ItemSet keeps the entry and writes its date and
 * cash amount into the row's labels, and OnEnable writes them again from the kept entry when the
 * row is enabled again.
 */
using UnityEngine;

public class CashExpireItemController : MonoBehaviour
{
    private UIListItemContainer item;
    private SpriteText dateText;
    private SpriteText cashText;
    private UserSettingModel.Expiration itemData;

    public virtual void OnEnable()
    {
        GameObject parent = transform.parent.gameObject;
        item = (UIListItemContainer)(parent.GetComponent("UIListItemContainer"));

        if (itemData == null)
            return;

        ItemSet(itemData);
    }

    public virtual void ItemSet(UserSettingModel.Expiration itemData)
    {
        this.itemData = itemData;

        var expirationDate = itemData.date;
        var cash = itemData.cash;

        // This needs item, which OnEnable takes from the parent, so ItemSet must run after
        // OnEnable has run at least once.
        dateText = item.transform.Find("DateText").GetComponent("SpriteText") as SpriteText;
        cashText = item.transform.Find("CashText").GetComponent("SpriteText") as SpriteText;
        
        string month = expirationDate.Month.ToString();
        dateText.Text = MonthUtil.ConvertName(month) + expirationDate.ToString(".dd,yyyy");
        cashText.Text = FormatterUtil.comma(cash);
    }

    public virtual void Main()
    {
    }
}
