/*
 * Sets a reward label and lays out cargo sprites in rows of up to three, each with an optional
 * check mark. It then shows or hides a help button, whose click dispatches HelpTicketSelectedEvent
 * with true.
 */
using UnityEngine;

[System.Serializable]
public class MapQuestDetailPanel : MonoBehaviour
{
	public int			ITEM_WIDTH = 12;
	public int			ITEM_HEIGHT = 14;
	public Transform	checkIconPrefab;
	public Transform	itemContainer;
	public UIButton		helpButton;
	public SpriteText	label;
	
	private int itemVerticalCount = 3;
	
	public virtual void SetItem(QuestModel.Quest quest) {
		
	}
	
	/// <summary>
	/// checks is read at the same index as itemIDs, so it needs at least as many entries.
	/// </summary>
	public virtual void SetItem(int reward, int[] itemIDs, bool[] checks, bool enableHelp) {
		label.Text = reward + string.Empty;
		var count = itemIDs.Length;
		float posX;
		// The first row is centered: three items of width 12 start at posX -12 and land at -12, 0
		// and 12, while two items start at -6.
		if( count <= itemVerticalCount ) {
			posX = (0 - (count - 1)) * 0.5f * ITEM_WIDTH;
		} else {
			posX = (0 - (itemVerticalCount - 1)) * 0.5f * ITEM_WIDTH;
		}
		var posY = 0;
		for( var i = 0; i < count; i++ ) {
			// Each new row drops ITEM_HEIGHT and moves the container up by half a row. With six
			// items, the rows sit at 0 and -14 and the container rises 7, which keeps the block
			// centered.
			if( i > 0 && i % itemVerticalCount == 0 ) {
				posY -= ITEM_HEIGHT;
				posX = (0 - (itemVerticalCount - 1)) * 0.5f * ITEM_WIDTH;
				Vector3 containerPos = itemContainer.localPosition;
				containerPos.y += ITEM_HEIGHT * 0.5f;
				itemContainer.localPosition = containerPos;
			}
			GameObjectUtil.InstantiateSpriteFromPath("Images/Cargoes/" + itemIDs[i], new Vector3( posX, posY, 0 ), itemContainer);
			if( checks[i] ) {
				var check = (Transform)Instantiate(checkIconPrefab, Vector3.zero, Quaternion.identity);
				check.parent = itemContainer;
				check.localPosition = new Vector3( posX, posY, 0 );
			}
			posX += ITEM_WIDTH;
		}
		
		helpButton.gameObject.active = enableHelp;
	}
	
	public virtual void OnHelpButtonClicked() {
		EventDispatcher.dispatchEvent<bool>("HelpTicketSelectedEvent", true);
	}
}
