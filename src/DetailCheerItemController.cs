/*
 * Displays one cheer row with the cheering user's name and icon. OnEnable caches the parent
 * UIListItemContainer, and ItemSet looks up ImageBox and NameText under that container, so ItemSet
 * needs OnEnable to have run first. The last ShippingCheer is kept so that re-enabling the row
 * redraws it.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;
using static ShippingModel;

[Serializable]
public class DetailCheerItemController : MonoBehaviour
{
    private UIListItemContainer item = null;
    private Transform imageBox = null;
    private SpriteText nameText = null;
    private ShippingCheer itemData = null;

    public virtual void OnEnable()
    {
        GameObject parent = transform.parent.gameObject;
        item = (UIListItemContainer)parent.GetComponent("UIListItemContainer");
        // itemDataに値が入っている=一度でもItemSetによる初期化がされている
        if (itemData == null) return;
        ItemSet(itemData);
    }

    // データを各セルにセットする
    public virtual void ItemSet(ShippingCheer itemData)
    {
        this.itemData = itemData;

        string id = itemData.user.id;
        string name = itemData.user.name;
        string image = itemData.user.image;
        double time = itemData.time;

        // 各対象objのアタッチ
        imageBox = item.transform.Find("ImageBox");
        nameText = (SpriteText)item.transform.Find("NameText").GetComponent("SpriteText");

        // 画像
        if (image != null) {
            foreach (Transform previousObject in imageBox.transform)
            {
                Destroy(previousObject.gameObject);
            }
            // An image string longer than one character is treated as a URL and downloaded; a
            // shorter one names a built-in sprite under Images/Status/.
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
        }

        // 名前
        if (name != null) {
            nameText.Text = name;
        } else {
            nameText.Text = "Server Error. Check Name Field.";
        }
    }

    // サーバー保管の画像・最新データを取得する
    public virtual IEnumerator ProfileIconLoad(string url, Transform target)
    {
        // The coroutine resumes when the download finishes. The 50x50 size is only the starting
        // size, because LoadImage replaces it with the downloaded image's size. The sprite is
        // placed at z -1 under target and named iconService.
        var www = new WWW(url);
        yield return www;
        Texture2D tex = new Texture2D(50, 50);
        tex.LoadImage(www.bytes);
        GameObject go = GameObjectUtil.InstantiateSpriteFromTexture(tex, new Vector3(0, 0, -1), target.transform, "GUI");
        go.name = "iconService";
    }

    public virtual void SelectButtonTap()
    {
        SoundManager.SE("select");
    }

    public virtual void Main()
    {

    }
}
