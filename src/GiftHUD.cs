/*
 * At start, creates the help-ticket icon sprite at the origin of iconBox and shrinks it to 70
 * percent scale.
 */
using UnityEngine;

[System.Serializable]
public class GiftHUD : MonoBehaviour {
    public Transform iconBox;

    public void Start() {
        GameObject sprite = GameObjectUtil.InstantiateSpriteFromPath("Images/HelpTickets/gift_helpticket_icon", new Vector3(0, 0, 0), this.iconBox.transform, "GUI");
        sprite.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
    }
}
