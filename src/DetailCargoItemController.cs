/*
 * Displays one cargo row. ItemSet takes a Hashtable with spot, id, num and weight, replaces the
 * sprite under image with the picture for that cargo id and shows the count, while Format returns
 * the row to its empty look. The last data is kept so OnEnable can redraw it, and OnDestroy clears
 * the row.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;
using static ShippingModel;

[Serializable]
public class DetailCargoItemController : MonoBehaviour
{
    public Transform countBack = null;
    public Transform image = null;
    public SpriteText countText = null;
    private UIListItemContainer item = null;
    /// <summary>
    /// Last row passed to ItemSet; null until the first call, which is how OnEnable decides whether
    /// to redraw.
    /// </summary>
    private Hashtable itemData = null;

    public virtual void OnDestroy()
    {
        Format();
    }

    /* Click可能な状態に戻す（貨物量0の状態にする）
     */
    public virtual void Format()
    {
        countBack.gameObject.active = false;
        foreach (Transform previousObject in image.transform)
        {
            Destroy(previousObject.gameObject);
        }
        countText.Text = String.Empty;
    }

    public virtual void OnEnable()
    {
        GameObject parent = transform.parent.gameObject;
        item = (UIListItemContainer)parent.GetComponent("UIListItemContainer");
        // itemDataに値が入っている=一度でもItemSetによる初期化がされている
        if (itemData == null) return;
        ItemSet(itemData);
    }

    // データを各セルにセットする
    public virtual void ItemSet(Hashtable itemData)
    {
        this.itemData = itemData;

        // Each value is read through ToString and Int32.Parse, so a missing key or a non-numeric
        // value throws. Only id and num affect what is displayed.
        int spot = Int32.Parse(itemData["spot"].ToString());
        int id = Int32.Parse(itemData["id"].ToString());
        int num = Int32.Parse(itemData["num"].ToString());
        int weight = Int32.Parse(itemData["weight"].ToString());

        countBack.gameObject.active = true;

        // imageの下は子要素がなくなるまで消す

        foreach (Transform previousObject in image.transform)
        {
            Destroy(previousObject.gameObject);
        }

        // The sprite path is built from the cargo id (id 12 loads Images/Cargoes/12), and the
        // sprite is then scaled to 0.7.
        GameObject cargoImage = GameObjectUtil.InstantiateSpriteFromPath(
            "Images/Cargoes/" + id,
            new Vector3(0, 0, 0),
            image.transform,
            "GUI"
        );
        cargoImage.transform.localScale = new Vector3(0.7f,0.7f,0.7f);

        countText.Text = "x" + FormatterUtil.comma(num);
    }

    public virtual void SelectButtonTap()
    {
        SoundManager.SE("select");
    }

    public virtual void Main()
    {

    }
}
