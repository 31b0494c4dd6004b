/*
 * Balloon that loads a cargo sprite by master id into the base container and scales it to 25/32 of
 * its loaded size.
 */
using UnityEngine;

[System.Serializable]
public class MapQuestHubCargoBalloon : MapQuestHubBalloon
{
	private static float _SIZE_RATE = 25.0f / 32.0f;
	
	public virtual void SetCargo(int master_id) {
		GameObject icon = GameObjectUtil.InstantiateSpriteFromPath("Images/Cargoes/" + master_id, Vector3.zero, container);
		icon.transform.localScale = icon.transform.localScale * _SIZE_RATE;
	}
}
