/*
 * Lays out cargo sprites in one centered row, and drives an arrow and a balloon animation without
 * the "select" animation.
 */
using UnityEngine;

[System.Serializable]
public class MapQuestHubSpotPanel : MonoBehaviour
{
	public int			ITEM_WIDTH = 10;
	public Transform	itemContainer;
	public Transform	arrow;
	public Animation	ballonAnim;
	
	public virtual void SetItems(int[] itemIDs) {
		int count = itemIDs.Length;
		// For centering, three items of width 10 start at posX -10 and land at -10, 0 and 10.
		float posX = (0 - (count - 1)) * 0.5f * ITEM_WIDTH;
		
		for( int i = 0; i < count; i++ ) {
			GameObjectUtil.InstantiateSpriteFromPath("Images/Cargoes/" + itemIDs[i], new Vector3( posX, 0, 0 ), itemContainer);
			posX += ITEM_WIDTH;
		}
	}
	
	public virtual void ShowArrow(bool b) {
		arrow.gameObject.SetActiveRecursively(b);		
	}
	
	public virtual void BallonAnimation(bool b) {
		if( b ) {
			ballonAnim.Play();
		} else {
			ballonAnim.Stop();
		}
	}
}
