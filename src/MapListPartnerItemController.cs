/*
 * Displays one helpable partner in the map's partner list and reports selection changes. ItemSet
 * stores the HelpablePartner, looks up the row's children under the parent UIListItemContainer
 * cached by OnEnable, fills in name, credit and icon, and arranges parts by moving their local z
 * with ChangeZ. SelectButtonTap, Select and UnSelect read the row's SelectButton toggle and
 * dispatch MapPartnerSelectedEvent with the partner and the toggle's state name. Select and
 * UnSelect change the toggle themselves and ignore unavailable partners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;
using static PartnerModel;

[Serializable]
public class MapListPartnerItemController : MonoBehaviour
{
    private UIListItemContainer item = null;
    private SpriteText partnerText = null;
    private SpriteText trustText = null;
    private Transform imageBox = null;
    private Transform usedBack = null;
    private Transform selectButton = null;
    private SpriteText notSelectLabel = null;
    private Transform onlineLabel = null;
    /// <summary>
    /// Partner shown by this row. It is null until ItemSet runs, and Select and UnSelect need it to
    /// be set.
    /// </summary>
    private HelpablePartner itemData = null;

    public virtual void OnEnable()
    {
        GameObject parent = transform.parent.gameObject;
        item = (UIListItemContainer)parent.GetComponent("UIListItemContainer");
        // itemDataに値が入っている=一度でもItemSetによる初期化がされている
        if (itemData == null) return;
        ItemSet(itemData);
    }

    // データを各セルにセットする
    public virtual void ItemSet(HelpablePartner partner)
    {
        itemData = partner;

        string id = partner.id;
        string name = partner.name;
        string image = partner.image;
        int level = partner.level;
        int credit = partner.credit;
        int cheerCount = partner.remaining_cheer_count;
        int[] openedLayers = partner.opened_areas;
        bool isAvailable = partner.is_available;

        // 各対象objのアタッチ
        partnerText = item.transform.Find("PartnerText").GetComponent<SpriteText>();
        trustText = item.transform.Find("TrustText").GetComponent<SpriteText>();
        imageBox = item.transform.Find("ImageBox");
        usedBack = item.transform.Find("UsedBack");
        selectButton = item.transform.Find("SelectButton");
        notSelectLabel = item.transform.Find("NotSelectLabel").GetComponent<SpriteText>();
        onlineLabel = item.transform.Find("Online");

        // 各テキスト要素
        partnerText.Text = name;
        trustText.Text = FormatterUtil.comma(credit);

        // 画像
        foreach (Transform previousObject in imageBox.transform)
        {
             Destroy(previousObject.gameObject);
        }

        // image must not be null here. A string longer than one character is a URL loaded by
        // coroutine; otherwise it names a sprite under Images/Status/.
        if (image.Length > 1) {
            StartCoroutine_Auto(ProfileIconLoad(image, imageBox.transform));
        } else {
            GameObjectUtil.InstantiateSpriteFromPath(
                "Images/Status/" + image,
                new Vector3(0, 0, 0),
                imageBox,
                "GUI"
            );
        }

        // Available partners put the select button at z -1 and the used background and
        // not-selectable label at z 1. Unavailable partners reverse this order (button 1,
        // background -2, label -1).
        if (isAvailable) {
            ChangeZ(selectButton, -1);
            ChangeZ(usedBack, 1);
            ChangeZ(notSelectLabel.transform, 1);
        } else {
            ChangeZ(selectButton, 1);
            ChangeZ(usedBack, -2);
            ChangeZ(notSelectLabel.transform, -1);
        }

        // An online partner's label is moved to z -4.1, others to z 1.
        if (MapGlobalController.CheckOnline(id)) {
            ChangeZ(onlineLabel, -4.1f);
        } else {
            ChangeZ(onlineLabel, 1);
        }
    }

    // サーバー保管の画像・最新データを取得する
    public virtual IEnumerator ProfileIconLoad(string url, Transform target)
    {
        // Same download path as the cheer row, except that the WWW is disposed once its bytes are
        // read and the icon sits at z -3, scaled to 1.3.
        var www = new WWW(url);
        yield return www;
        Texture2D tex = new Texture2D(50, 50);
        tex.LoadImage(www.bytes);
        www.Dispose();
        GameObject go = GameObjectUtil.InstantiateSpriteFromTexture(tex, new Vector3(0, 0, -3), target.transform, "GUI");
        go.name = "iconService";
        go.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
    }

    public virtual void SelectButtonTap()
    {
        SoundManager.SE("select");

        // The toggle state is read, not changed, so the event carries whatever state the tap left
        // on the button.
        Partner data = this.itemData;
        GameObject parent = transform.parent.gameObject;
        var selectButton = (UIStateToggleBtn)parent.transform.Find("SelectButton").GetComponent("UIStateToggleBtn");
        Hashtable param = new Hash();
        param.Add("partner", data);
        param.Add("stateName", selectButton.StateName);
        EventDispatcher.dispatchEvent<Hashtable>("MapPartnerSelectedEvent", param);
    }

    public virtual void Select()
    {
        // Unavailable partners are never switched on. An already On button returns early, so the
        // event fires only on an actual change, and an inactive button is activated before
        // SetToggleState.
        if (!this.itemData.is_available) return;

        Partner data = this.itemData;
        GameObject parent = transform.parent.gameObject;
        var selectButton = (UIStateToggleBtn)parent.transform.Find("SelectButton").GetComponent("UIStateToggleBtn");
        if (selectButton.StateName == "On") return;
        if (!selectButton.gameObject.active) selectButton.gameObject.active = true;
        selectButton.SetToggleState("On");
        Hashtable param = new Hash();
        param.Add("partner", data);
        param.Add("stateName", selectButton.StateName);
        EventDispatcher.dispatchEvent<Hashtable>("MapPartnerSelectedEvent", param);
    }

    public virtual void UnSelect()
    {
        if (!this.itemData.is_available) return;

        Partner data = this.itemData;
        GameObject parent = transform.parent.gameObject;
        var selectButton = (UIStateToggleBtn)parent.transform.Find("SelectButton").GetComponent("UIStateToggleBtn");
        // Mirrors Select: it returns if already Off, otherwise it switches the toggle Off and
        // dispatches the same event.
        if (selectButton.StateName == "Off") return;
        if (!selectButton.gameObject.active) selectButton.gameObject.active = true;
        selectButton.SetToggleState("Off");
        Hashtable param = new Hash();
        param.Add("partner", data);
        param.Add("stateName", selectButton.StateName);
        EventDispatcher.dispatchEvent<Hashtable>("MapPartnerSelectedEvent", param);
    }

    public virtual void ChangeZ(Transform target, float z)
    {
        // Only z changes; x and y are copied from the current local position.
        target.transform.localPosition = new Vector3(
            target.transform.localPosition.x,
            target.transform.localPosition.y,
            z
        );
    }

    public virtual void Main()
    {

    }
}
