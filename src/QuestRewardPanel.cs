/*
 * Shows an unsigned reward count as text on a SpriteText.
 */
using UnityEngine;

[System.Serializable]
public class QuestRewardPanel : MonoBehaviour
{
	public SpriteText text;
	
	public virtual void SetNumber(uint n) {
		text.Text = n.ToString();
	}
}
