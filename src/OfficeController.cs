/*
 * Drives the office screen. Start subscribes to three named dispatcher events and picks an office
 * background by player level. It waits half a second, then requests the full partner list, fills
 * the paired-card list from the callback, brings in the partner panel and lowers the shield.
 * OnDestroy removes the same three listeners. Each navigation tap first dispatches
 * OfficeFormatEvent, which resets the partner list, and then asks the scene controller to change
 * screens. The more/close button toggles the partner panel and the gas/cash display, and openFlag
 * tracks which of the two it is showing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class OfficeController : MonoBehaviour{
	public Transform shield;
	public UIInteractivePanel partner;
	public UIPanelManager partnerPanels;
	public PartnerListController partnerListController;
	public UIStateToggleBtn moreCloseButton;
	public Transform partnerNothing;
	public Transform officeBack;

	public SpriteText countText;
	
	/// <summary>
	/// True while the partner panel is brought in; the toggle button mirrors it, with state 1 for
	/// open and 0 for closed.
	/// </summary>
	bool openFlag;

	public virtual IEnumerator Start() {
		EventDispatcher.addEventListener("ShieldEvent", this, "ShieldEvent");
		EventDispatcher.addEventListener("AddPartnerEvent", this, "AddPartnerEvent");
		EventDispatcher.addEventListener("OfficeFormatEvent", this, "OfficeFormatEvent");
		
		partnerNothing.gameObject.active = false;

		// Level thresholds pick one of four background images. For example, level 45 fails the 80
		// check and passes the 40 check, which loads office_back_3; any level below 20 keeps 1.
		int backNo = 1;
		int level = GameModels.user.Level();
		if(level >= 80 ){ 
			backNo = 4;
		}else if(level >= 40 ){
			backNo = 3;
		}else if(level >= 20){
			backNo = 2;
		}else if(level < 20){
			backNo = 1;
		}
		GameObject officeBackGO = GameObjectUtil.InstantiateSpriteFromPath("Images/Office/office_back_" + backNo.ToString(), new Vector3(0,0,0), officeBack.transform, "GUI");
		// Waits half a second before the partner request; the coroutine resumes here afterwards.
		yield return new WaitForSeconds(0.5f);

		List<PartnerModel.Partner> allPartners = new List<PartnerModel.Partner>();
		// The callback checks online status and sorts the partners alphabetically through the map
		// controller. With a positive count it starts the paired-card list coroutine. With zero it
		// shows the empty-partner marker that Start hid earlier. The count text is written in both
		// cases.
		GameModels.partner.CallAllList(0, 1, allPartners, new CallableAction<int, List<PartnerModel.Partner>>(delegate(int count, List<PartnerModel.Partner> partners){

			MapGlobalController.CheckOnline(partners);
			partners.Sort(delegate(PartnerModel.Partner a, PartnerModel.Partner b){

						return MapGlobalController.alphabetical(a, b);
			});

			if (count > 0) {
				countText.Text = count.ToString();
				partnerListController.StartCoroutine(partnerListController.ListSet(partners));
	        }
	        else {
				partnerNothing.gameObject.active = true;
	        }
		    countText.Text = count.ToString();
		}));
		
		partnerPanels.BringIn("PartnerPanel");

		CommonGUIController.GasCashSwitch(true);

		// Dispatching false reaches this controller's own ShieldEvent listener, which hides the
		// shield.
		EventDispatcher.dispatchEvent("ShieldEvent", false);
	}

	public virtual void OnDestroy() {
		EventDispatcher.removeEventListener("ShieldEvent", this, "ShieldEvent");
		EventDispatcher.removeEventListener("AddPartnerEvent", this, "AddPartnerEvent");
		EventDispatcher.removeEventListener("OfficeFormatEvent", this, "OfficeFormatEvent");
	}

	/// <summary>
	/// Listener for ShieldEvent that shows or hides the shield object; AddButtonTap raises it with
	/// true.
	/// </summary>
	public virtual void ShieldEvent(bool flag){
		shield.gameObject.active = flag;
	}

	public virtual void AddPartnerEvent(bool flag) {
		CommonGUIController.AddPartner(flag);
	}
	
	/// <summary>
	/// The flag is ignored, so any OfficeFormatEvent resets the list.
	/// </summary>
	public virtual void OfficeFormatEvent(bool flag) {
		partnerListController.ListFormat();
	}

	public virtual void MoreCloseButtonTap(){
		SoundManager.SE("popup_list");

		// Dismissing the panel turns the gas/cash display back on after 0.1 s, and bringing the
		// panel in hides the display after the same delay.
		if(openFlag) {
			partner.Dismiss();
			openFlag = false;
			StartCoroutine(commonActive(true, 0.1F));
			moreCloseButton.SetToggleState(0);
		}else{
			partner.BringIn();
			openFlag = true;
			StartCoroutine(commonActive(false, 0.1F));
			moreCloseButton.SetToggleState(1);
		}

		// Runs after either branch and resets the list's selection position.
		partnerListController.ListSelectPositionFormat();
	}
    
	/// <summary>
	/// Waits delay seconds, then shows the gas/cash display when flag is true or hides it when flag
	/// is false.
	/// </summary>
	public virtual IEnumerator commonActive(bool flag, float delay){
	    yield return new WaitForSeconds(delay);
	    CommonGUIController.GasCashSwitch(flag);
	}
	public virtual void GarageButtonTap(){
		SoundManager.SE("select");
		// The list is formatted before leaving the office, and every navigation tap below keeps
		// this same order.
		EventDispatcher.dispatchEvent("OfficeFormatEvent", true);
		SceneController.OfficeToGarage();
	}
	public virtual void CargoesButtonTap(){
		SoundManager.SE("select");
		EventDispatcher.dispatchEvent("OfficeFormatEvent", true);
		SceneController.OfficeToCargoes();
	}
	public virtual void StatusButtonTap(){
		SoundManager.SE("select");
		EventDispatcher.dispatchEvent("OfficeFormatEvent", true);
		SceneController.OfficeToStatus();
	}
	public virtual void AchievementButtonTap(){
		SoundManager.SE("select");
		EventDispatcher.dispatchEvent("OfficeFormatEvent", true);
		SceneController.OfficeToAchievement();
	}
	public virtual void GiftButtonTap(){
		SoundManager.SE("select");
		EventDispatcher.dispatchEvent("OfficeFormatEvent", true);
		SceneController.OfficeToGift();
	}
	public virtual void AddButtonTap(){
		SoundManager.SE("select");
		// Raises the shield and the add-partner overlay, then toggles the partner panel the same
		// way the more/close button does, which flips openFlag.
		EventDispatcher.dispatchEvent("ShieldEvent", true);
		EventDispatcher.dispatchEvent("AddPartnerEvent", true);

		MoreCloseButtonTap();
	}
	public virtual void ExitButtonTap(){
		SoundManager.SE("cancel_back");
		EventDispatcher.dispatchEvent("OfficeFormatEvent", true);
		SceneController.OfficeToMap();
	}
	public virtual void SettingButtonTap(){
		SoundManager.SE("select");
		EventDispatcher.dispatchEvent("OfficeFormatEvent", true);
		SceneController.OfficeToSetting();
	}
	public virtual void HelpButtonTap(){
		SoundManager.SE("select");
		EventDispatcher.dispatchEvent("OfficeFormatEvent", true);
		SceneController.OfficeToHelp();
	}

	public virtual void Main(){}
}
