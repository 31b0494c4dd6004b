/*
 * On NaviFinishEvent, plays the "AddPartnerAnime" animation on its own object.
 */
using UnityEngine;

[System.Serializable]
public class NaviAddPartnerButton : MonoBehaviour {

	public virtual void NaviFinishEvent () {
		AnimeUtil.Play(this.gameObject, "AddPartnerAnime");
		}
}
