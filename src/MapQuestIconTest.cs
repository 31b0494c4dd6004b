/*
 * On Start, builds each quest summary balloon type plus cargo, decoration, bonus and selected
 * balloons through a MapObjIconFactory. It then feeds sample values into balloons assigned in the
 * inspector and fades a sprite to half opacity.
 */
using UnityEngine;

[System.Serializable]
public class MapQuestIconTest : MonoBehaviour
{
	public MapQuestHubCargoBalloon	cargoBalloon;
	public MapQuestHubDecoBalloon	decoBalloon;
	public MapQuestHubBonusBalloon	bonusBalloon;
	public MapQuestSelectedPanel	questSummary;
	
	public PackedSprite				alphaSprite;
	
	public virtual void Start() {
		// The factory runs first, and it needs a MapObjIconFactory on this GameObject; otherwise
		// GetComponent returns null.
		testFactory();
		testClasses();
		testColor();
	}
	
	
	private void testClasses() {
		cargoBalloon.SetCargo(141);
		cargoBalloon.ShowArrow(false);
		
		decoBalloon.SetDeco(101);
		decoBalloon.BallonAnimation(false);
		
		bonusBalloon.SetBonus(456);
		
		questSummary.SetLabel(6544 + string.Empty);
	}
	
	private void testFactory() {
		MapObjIconFactory factory  = GetComponent<MapObjIconFactory>();
		
		// The summary balloons are spaced 100 units apart along x at height 100, one for each
		// listed QuestType.
		factory.MakeQuestSummaryBalloon(MapObjIconFactory.QuestType.NORMAL_QUEST,    new Vector3(0,   100, 0));
		factory.MakeQuestSummaryBalloon(MapObjIconFactory.QuestType.NORMAL_SHIPPING, new Vector3(100, 100, 0));
		factory.MakeQuestSummaryBalloon(MapObjIconFactory.QuestType.EXPANTION_QUEST, new Vector3(200, 100, 0));
		factory.MakeQuestSummaryBalloon(MapObjIconFactory.QuestType.EXPANTION_SHIPPING, new Vector3(300, 100, 0));
		factory.MakeQuestSummaryBalloon(MapObjIconFactory.QuestType.PARTNER_QUEST,   new Vector3(400, 100, 0));
		factory.MakeQuestSummaryBalloon(MapObjIconFactory.QuestType.PARTNER_SHIPPING, new Vector3(500, 100, 0));
		factory.MakeQuestSummaryBalloon(MapObjIconFactory.QuestType.FINISHED, new Vector3(600, 100, 0));
		factory.MakeQuestSummaryBalloon(MapObjIconFactory.QuestType.COMPLETE, new Vector3(700, 100, 0));
		
		factory.MakeCargoBalloon( 141, new Vector3( 200,  100,  0));
		factory.MakeDocoBalloon( 4001, new Vector3( 300,  100,  0));
		factory.MakeBonusBalloon(  456, new Vector3( 400,  100,  0));
		
		GameObject balloon = factory.MakeQuestSelectedBalloon(1296, new Vector3(500,  100,  0));
		
		MapQuestSelectedPanel select = balloon.GetComponent<MapQuestSelectedPanel>();
		// Starts the delayed pop-loop appeal, so the factory's balloon needs a
		// MapQuestSelectedPanel component.
		select.AppealPleaseSelect();
	}
	
	private void testColor() {
		// A white tint with alpha 0.5 keeps the sprite's colors and halves its opacity.
		alphaSprite.SetColor(new Color(1,1,1,0.5f));
	}
}
