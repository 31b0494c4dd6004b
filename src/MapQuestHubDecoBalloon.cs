/*
 * Decoration balloon that loads a decoration sprite by master id into the container and enlarges
 * it by SIZE_RATE. Like the bonus balloon, it swaps its before and after icons when the arrow is
 * toggled.
 */
using UnityEngine;

[System.Serializable]
public class MapQuestHubDecoBalloon : MapQuestHubBalloon
{
	public	GameObject	beforeIcon;
	public	GameObject	afterIcon;
	
	public static float SIZE_RATE = 1.0546875f;
	
	public virtual void Start() {
		// The after icon starts hidden, so only the before icon shows until ShowArrow(true).
		afterIcon.SetActiveRecursively(false);
	}
	
	public virtual void SetDeco(int master_id) {
		GameObject icon = GameObjectUtil.InstantiateSpriteFromPath("Images/Decorations/" + master_id, Vector3.zero, container);
		icon.transform.localScale = icon.transform.localScale * SIZE_RATE;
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
