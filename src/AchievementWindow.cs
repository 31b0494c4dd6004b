/*
 * Shows one title's name and description in a popup panel and destroys it when closed. SetTitle
 * must come after Awake, which caches the panel; it broadcasts AchievementWindowEvent true, while
 * Close dismisses the panel, waits half a second for it, broadcasts false and then destroys the
 * window. The static IsShield is shared by every instance: Start sets it and Close clears it.
 */
using UnityEngine;
using System.Collections;
using static TitleModel;

[System.Serializable]
public class AchievementWindow : MonoBehaviour {
	public static bool IsShield;
	public SpriteText nameLabel;
	public SpriteText descriptionLabel;
	public Title title;
	private UIInteractivePanel thisPanel;
	private Rect rect;
	
	public AchievementWindow () {
		this.rect = new Rect( 0, 0, Screen.width, Screen.height );
	}
	
	public virtual void Awake () {
		this.thisPanel = GetComponent<UIInteractivePanel>();
	}
	
	public virtual void Start () {
		IsShield = true;
	}
	
	public virtual void SetTitle ( Title _title ) {
		EventDispatcher.dispatchEvent( "AchievementWindowEvent", true );
		this.title = _title;
		this.nameLabel.Text = this.title.name;
		this.descriptionLabel.Text = this.title.description;
		this.thisPanel.BringIn();
	}
	
	public virtual void CloseButtonTap () {
		StartCoroutine( Close() );
	}
	
	public virtual IEnumerator Close () {
		SoundManager.SE("cancel_back");
		IsShield = false;
		this.thisPanel.Dismiss();
		yield return new WaitForSeconds(0.5f);
		EventDispatcher.dispatchEvent( "AchievementWindowEvent", false );
		Destroy( this.gameObject );
	}
	
	public virtual void Main () {}
}
