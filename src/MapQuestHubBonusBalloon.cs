/*
 * Balloon that shows a bonus number as text and swaps its before icon for an after icon while the
 * arrow is shown.
 */
using UnityEngine;

[System.Serializable]
public class MapQuestHubBonusBalloon : MapQuestHubBalloon
{
	public SpriteText	text;
	public GameObject	beforeIcon;
	public GameObject	afterIcon;
	
	public virtual void Start() {
		// The after icon starts hidden, so only the before icon shows until ShowArrow(true).
		afterIcon.SetActiveRecursively(false);
	}
	
	public virtual void SetBonus(int num) {
		text.Text = num + string.Empty;
	}
	
	public override void ShowArrow(bool b) {
		afterIcon.gameObject.SetActiveRecursively(b);
		base.ShowArrow(b);
		beforeIcon.active = !b;
	}
	
	public override void BallonAnimation(bool b) {
		base.BallonAnimation(b);
	}
}
