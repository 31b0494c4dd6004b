/*
 * Fills a list with received items. It adds one row per decoration id in data, looked up in the
 * master normal decorations, and then one extra "Help Ticket" row when reward_help_tickets is
 * positive. Input stays locked while the rows are built.
 */
#pragma warning disable 219
public class ListItemGetController : BaseList {
    public virtual void ListSet(int[] data, int reward_help_tickets) {
        base.ListSet();
        UIListItemContainer item = null;
        PackedSprite itemImg = null;
        SpriteText nameText = null;
        UIManager.instance.LockInput();
        for (int i = 0; i < data.Length; i++) {
            int deco_id = data[i];
            DecorationModel.Decoration deco = GameModels.master.normal_decos[deco_id];
            item = (UIListItemContainer)list.CreateItem(listItem);
            // Decoration rows carry the decoration model as Data, while the ticket row below
            // carries the string "HelpTicket" instead.
            item.Data = deco;
            itemImg = (PackedSprite)item.transform.Find("ItemImg").GetComponent("PackedSprite");
            itemImg.PlayAnim("State", 0);
            nameText = (SpriteText)item.transform.Find("NameText").GetComponent("SpriteText");
            nameText.Text = deco.name;
        }
        // The count only decides whether the row appears. Three tickets still give a single row,
        // and its text does not show the number.
        if (reward_help_tickets > 0) {
            item = (UIListItemContainer)list.CreateItem(listItem);
            item.Data = "HelpTicket";
            itemImg = (PackedSprite)item.transform.Find("ItemImg").GetComponent("PackedSprite");
            itemImg.PlayAnim("State", 1);
            nameText = (SpriteText)item.transform.Find("NameText").GetComponent("SpriteText");
            nameText.Text = "Help Ticket";
        }
        UIManager.instance.UnlockInput();
    }
    public virtual void Main() {}
}
