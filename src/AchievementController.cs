/*
 * Runs the achievement screen. Start registers a window event, brings in the navigation and
 * achievement panels, waits briefly, then fetches titles asynchronously and hands them to the list
 * controller. The event shows or hides the shield, and the back button returns to the office
 * scene.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class AchievementController : MonoBehaviour
{
    public UIPanelManager naviPanels;	// navigation
    public UIPanelManager panels;
    public AchievementListController achievementListController;
    public GameObject shield;

    protected int[] myTitles;

    public IEnumerator Start()
    {	
		// The listener is registered by method name, so OnDestroy must remove it with the same
		// three arguments.
		EventDispatcher.addEventListener("AchievementWindowEvent", this, "AchievementWindowEvent");
		GoToAchievement();
		// Titles are requested only after this 0.3-second pause, once both panels have been
		// brought in.
		yield return new WaitForSeconds(0.3f);
        GameModels.user_setting.CallTitle(new CallableAction<object>(titles => achievementListController.ListSet(titles)));

    }

	public void OnDestroy()
    {
		EventDispatcher.removeEventListener("AchievementWindowEvent", this, "AchievementWindowEvent");
	}

	//====================================================
	// public functions
	//====================================================
	public void AchievementWindowEvent(bool flag)
	{
		// The shield's active state simply follows flag.
		if (flag)
			shield.gameObject.SetActive(true);
		else
			shield.gameObject.SetActive(false);
	}

    public void GoToAchievement()
    {
        naviPanels.BringIn("NaviAchievementPanel");
        panels.BringIn("AchievementPanel");
    }

    public void BackToOfficeButtonTap()
    {
        SoundManager.SE("cancel_back");
        SceneController.AchievementToOffice();
    }
}
