/*
 * Builds the scrollable gift list from the server's item hashes, creating one row per shown entry
 * and passing the hash to that row's controller to draw it. Decorations choose the locked or
 * regular template by their is_opened flag, gas rows also get a running gas index, help tickets
 * use the regular template, and any other type creates no row. GiftController calls ListSet on
 * each reload of the list.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;

[System.Serializable]
public class GiftListController : BaseList {
    /// <summary>
    /// Template for closed decorations; every other row uses the listItem template from the base
    /// list.
    /// </summary>
    public GameObject listLockItem;
    /// <summary>
    /// These hold only the most recent row and its controller, and each loop pass overwrites them.
    /// </summary>
    private UIListItemContainer item;
    private GiftItemController giftItemController;
    private GiftLockItemController giftLockItemController;

    /// <summary>
    /// Rebuilds the list while input is locked. The scroll position is saved first and restored
    /// only when an unlock hash is given.
    /// </summary>
    public void ListSet(ArrayList data, Hashtable unlockHash) {
        float scrollPos = this.list.ScrollPosition;
        base.ListSet();
        UIManager.instance.LockInput();
        int gasCount = 0;
        // Example: for entries gas, decoration, gas, the two gas rows receive indices 0 and 1.
        for (int i = 0; i < data.Count; i = checked(i + 1)) {
            // Each entry must be a Hashtable, since the as cast gives null for anything else.
            Hashtable hash = (data[i] as Hashtable);
            object typeValue = hash["type"];
            if (!(typeValue is string)) {
                typeValue = RuntimeServices.Coerce(typeValue, typeof(string));
            }
            string type = (string)typeValue;
            if (type == "decoration") {
                if (!RuntimeServices.UnboxBoolean(hash["is_opened"])) {
                    // Closed decorations are listed only in the Gift scene; elsewhere they are
                    // skipped.
                    if (SceneController.GetCurrentScene() == "Gift") {
                        item = (UIListItemContainer)(this.list.CreateItem(listLockItem));
                        giftLockItemController = (GiftLockItemController)(item.transform.Find("GiftLockItemController").GetComponent("GiftLockItemController"));
                        giftLockItemController.ItemSet(hash);
                    }
                }
                else {
                    item = (UIListItemContainer)(this.list.CreateItem(listItem));
                    giftItemController = (GiftItemController)(item.transform.Find("GiftItemController").GetComponent("GiftItemController"));
                    giftItemController.ItemSet(hash);
                }
            }
            else if (type == "gas") {
                item = (UIListItemContainer)(this.list.CreateItem(listItem));
                giftItemController = (GiftItemController)(item.transform.Find("GiftItemController").GetComponent("GiftItemController"));
                giftItemController.ItemSet(hash, gasCount);
                // Counts only gas entries, so the icon index is independent of other item kinds
                // before it.
                gasCount = checked(gasCount + 1);
            }
            else if (type == "help_ticket") {
                item = (UIListItemContainer)(this.list.CreateItem(listItem));
                giftItemController = (GiftItemController)(item.transform.Find("GiftItemController").GetComponent("GiftItemController"));
                giftItemController.ItemSet(hash);
            }
        }
        if (unlockHash != null) {
            this.list.ScrollPosition = scrollPos;
        }
        UIManager.instance.UnlockInput();
    }
}
