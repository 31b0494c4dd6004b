/*
 * Selected-quest balloon that, after a 0.8 second delay, loops a pop animation and an optional
 * finger animation to prompt a choice. Decide stops the prompt and destroys the finger.
 */
using UnityEngine;

[System.Serializable]
public class MapQuestSelectedPanel : MonoBehaviour
{
	public SpriteText	label;
	public GameObject	labelContainer;
	public Animation	anim;
	public Animation	fingerAnim;
	
	public virtual void AppealPleaseSelect() {
		Invoke("_AppealPleaseSelect", 0.8f);
	}
	
	protected virtual void _AppealPleaseSelect() {
		anim.Play("pop_loop");
		
		if( fingerAnim ) {
			fingerAnim.Play();
		}
	}
	
	public virtual void SetLabel(string txt) {
		label.Text = txt;
	}
	
	
	public virtual void ShowLabelContainer(bool b) {
		labelContainer.SetActiveRecursively(b);
	}
	
	public virtual void Decide() {
		// Cancels the delayed start in case Decide comes before it.
		CancelInvoke("_AppealPleaseSelect");
		anim.Stop();
		if( fingerAnim ) {
			fingerAnim.Stop();
			Destroy(fingerAnim.gameObject);
		}
	}
}
