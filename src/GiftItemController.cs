/*
 * Fills one gift row of a list. It finds the row's container on the parent object, then writes the
 * gift's name, its coin price and an icon chosen by gift type into the row's child widgets. The
 * hash passed in is cached, so the row can be redrawn when it is enabled again and sent with
 * GiftItemSelectedEvent when tapped. One ItemSet overload handles decorations and help tickets;
 * the other draws a gas icon by count.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;

[System.Serializable]
public class GiftItemController : MonoBehaviour {
    /// <summary>
    /// Container on the parent object, set in OnEnable; ItemSet needs it to find the child widgets,
    /// so OnEnable must have run first.
    /// </summary>
    private UIListItemContainer item;
    private Transform iconBox;
    private SpriteText nameText;
    private SpriteText coinText;
    private PackedSprite size;
    /// <summary>
    /// Last hash passed to either ItemSet; null until the first call.
    /// </summary>
    private Hashtable itemData;

    public void OnEnable() {
        GameObject tapItem = this.transform.parent.gameObject;
        this.item = (UIListItemContainer)tapItem.GetComponent("UIListItemContainer");
        // Redraws the cached data when a row that was already filled is enabled again.
        if (itemData != null) {
            ItemSet(itemData);
        }
    }

    public void ItemSet(Hashtable hash) {
        itemData = hash;
        int id = RuntimeServices.UnboxInt32(hash["id"]);
        object typeValue = hash["type"];
        if (!(typeValue is string)) {
            typeValue = RuntimeServices.Coerce(typeValue, typeof(string));
        }
        string type = (string)typeValue;
        object nameValue = hash["name"];
        if (!(nameValue is string)) {
            nameValue = RuntimeServices.Coerce(nameValue, typeof(string));
        }
        string name = (string)nameValue;
        int coin = RuntimeServices.UnboxInt32(hash["coin"]);
        bool is_opened = RuntimeServices.UnboxBoolean(hash["is_opened"]);
        // The child widgets are looked up by name on every call.
        this.iconBox = this.item.transform.Find("IconBox");
        this.nameText = (this.item.transform.Find("NameText").GetComponent("SpriteText") as SpriteText);
        this.coinText = (this.item.transform.Find("CoinText").GetComponent("SpriteText") as SpriteText);
        this.size = (this.item.transform.Find("Size").GetComponent("PackedSprite") as PackedSprite);
        if (name != null) {
            nameText.Text = name;
        }
        // A price of zero is shown as FREE; any other value is formatted by FormatterUtil.comma.
        if (coin == 0) {
            coinText.Text = "FREE";
        }
        else {
            coinText.Text = FormatterUtil.comma(coin);
        }
        GameObject sprite = null;
        // Decoration
        if (type == "decoration") {
            int decorationId = RuntimeServices.UnboxInt32(hash["decoration_id"]);
            System.Collections.Generic.Dictionary<int, DecorationModel.Decoration> normalDecos = GameModels.master.normal_decos;
            // While the normal decoration master is empty, neither the icon nor the size badge
            // changes.
            if (normalDecos.Count > 0) {
                // A special decoration is looked up in the special master, as the map does.
                DecorationModel.Decoration deco = normalDecos.ContainsKey(decorationId) ? normalDecos[decorationId] : GameModels.master.special_decos[decorationId];
                // Old icons are removed before the new one is added; Unity destroys them at the
                // end of the frame, after the new sprite already exists.
                foreach (Transform t in iconBox.transform) {
                    Object.Destroy(t.gameObject);
                }
                sprite = GameObjectUtil.InstantiateSpriteFromPath("Images/Decorations/" + decorationId, new Vector3(0, 0, 0), this.iconBox.transform, "GUI");
                sprite.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                // Width 1 picks frame 0 and width 2 picks frame 1 of the size badge; other widths
                // leave it as it was.
                if (deco.width == 1) {
                    this.size.PlayAnim(0, 0);
                }
                else if (deco.width == 2) {
                    this.size.PlayAnim(0, 1);
                }
            }
        }
        // HelpTicket
        else if (type == "help_ticket") {
            int help_tickets = RuntimeServices.UnboxInt32(hash["help_tickets"]);
            foreach (Transform t in iconBox.transform) {
                Object.Destroy(t.gameObject);
            }
            sprite = GameObjectUtil.InstantiateSpriteFromPath("Images/HelpTickets/gift_helpticket_icon", new Vector3(0, 0, 0), this.iconBox.transform, "GUI");
            sprite.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            // Pushes the size badge to z 1.
            ChangeZ(this.size.transform, 1);
        }
    }

    public void ItemSet(Hashtable hash, int gasCount) {
        itemData = hash;
        int id = RuntimeServices.UnboxInt32(hash["id"]);
        object typeValue = hash["type"];
        if (!(typeValue is string)) {
            typeValue = RuntimeServices.Coerce(typeValue, typeof(string));
        }
        string type = (string)typeValue;
        object nameValue = hash["name"];
        if (!(nameValue is string)) {
            nameValue = RuntimeServices.Coerce(nameValue, typeof(string));
        }
        string name = (string)nameValue;
        int coin = RuntimeServices.UnboxInt32(hash["coin"]);
        bool is_opened = RuntimeServices.UnboxBoolean(hash["is_opened"]);
        this.iconBox = this.item.transform.Find("IconBox");
        this.nameText = (this.item.transform.Find("NameText").GetComponent("SpriteText") as SpriteText);
        this.coinText = (this.item.transform.Find("CoinText").GetComponent("SpriteText") as SpriteText);
        this.size = (this.item.transform.Find("Size").GetComponent("PackedSprite") as PackedSprite);
        if (name != null) {
            nameText.Text = name;
        }
        if (coin == 0) {
            coinText.Text = "FREE";
        }
        else {
            coinText.Text = FormatterUtil.comma(coin);
        }
        GameObject sprite = null;
        int gas_count = RuntimeServices.UnboxInt32(hash["gas"]);
        // Only the top is clamped, so a count of 5 loads the gift_gas_2 icon.
        if (gasCount > 2) {
            gasCount = 2;
        }
        // Clears the previous icon before the gas icon is added, as the other overload does.
        foreach (Transform t in iconBox.transform) {
            Object.Destroy(t.gameObject);
        }
        sprite = GameObjectUtil.InstantiateSpriteFromPath("Images/Gas/gift_gas_" + gasCount + "_icon", new Vector3(0, 0, 0), this.iconBox.transform, "GUI");
        sprite.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        ChangeZ(this.size.transform, 1);
    }

    public void SelectButtonTap() {
        SoundManager.SE("select");
        // Sends the cached hash to GiftController, whose GiftItemSelectedEvent handler keeps it as
        // the chosen gift.
        EventDispatcher.dispatchEvent<Hashtable>("GiftItemSelectedEvent", this.itemData);
    }

    public void ChangeZ(Transform target, int z) {
        // Only z changes; x and y are kept.
        target.localPosition = new Vector3(target.localPosition.x, target.localPosition.y, (float)z);
    }
}
