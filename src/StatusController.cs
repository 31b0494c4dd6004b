/*
 * Runs the status screen: after a 0.1 second wait it requests title status, and the reply fills
 * the status panel and brings in the status navigation and content panels. The back button plays a
 * sound and returns to the office scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class StatusController : MonoBehaviour
{
	public UIPanelManager naviPanels;
	public UIPanelManager panels;
	
	public StatusPanelViewController statusPanelViewController;
	public virtual IEnumerator Start ()
	{
		yield return new WaitForSeconds(0.1f);
		GameModels.user_setting.CallTitleStatus(
			new HashtableCallable((data) => {
				statusPanelViewController.UpdateView(data);
				GoToStatus();
			})
		);
	}

	public virtual void OnDestroy ()
	{
	}
	
	public virtual void GoToStatus ()
	{		
		naviPanels.BringIn("NaviStatusPanel");
		panels.BringIn("StatusPanel");
	}
	
    public virtual void BackToOfficeButtonTap ()
    {
    	SoundManager.SE("cancel_back");
        SceneController.StatusToOffice();
    }
}
