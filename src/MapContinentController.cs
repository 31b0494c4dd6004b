/*
 * Runs the continent map scene. Start loads the area IDs saved on the last visit and compares them
 * with the user's current opened areas. Areas open both then and now are opened, newly opened
 * areas are opened with the lock animation, and the rest are locked. Start then saves the current
 * list, so each area animates only on the first visit after it opens. One second after Start, the
 * pin drops onto the current area's button.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class MapContinentController : MonoBehaviour
{
	public AreaButton[] areaButtons;
	public Transform beltelio_map_button;
	
	public Transform pin;
	
	const string OPENED_AREA_PREFIX = "OPENED_AREA_";
	protected ArrayList old_opened_areas;
	
	
	bool isOpenArea(int areaID)
	{
		int[] opendAreas = GameModels.user.OpenedAreas();
		
		foreach(int area in opendAreas)
		{
			if(areaID == area)
			{
				Debug.Log("area:"	+ area);
				return true;
			}
		}
		
		return false;
	}
	
	bool isOldOpendArea(int areaID)
	{
		for(int i = 0; i < old_opened_areas.Count; i++)
		{
			if (old_opened_areas[i] is IConvertible && areaID == Convert.ToDouble(old_opened_areas[i])) return true;
		}
		
		return false;
	}
	
	
	protected virtual void AnimateDropPin()
	{
		Debug.LogWarning("areaID:"	+ AreaDataModel.GetAreaID() );
		Debug.LogWarning("GetAreaButton:"	+ GetAreaButton(AreaDataModel.GetAreaID()) );
		pin.position = GetAreaButton(AreaDataModel.GetAreaID()).position;

   	 	var animation = pin.GetComponentInChildren<Animation>();
		animation.Play();
	}
	
	
	void SaveOpenedAreas()
	{
		ArrayList opendAreas = new ArrayList(GameModels.user.OpenedAreas());
		string str = JSON.JsonEncode(opendAreas);

		Debug.Log("SaveOpenedAreas:" + str);
		PlayerPrefs.SetString (OPENED_AREA_PREFIX + GameModels.user.UserId(), str);
	}
	
	private ArrayList LoadOpenedAreas()
	{
		// The key is per user. When nothing has been saved yet, the default "[99]" makes only area
		// 99 count as opened before.
		string str = PlayerPrefs.GetString (OPENED_AREA_PREFIX + GameModels.user.UserId(), "[99]");
		
		Debug.Log("LoadOpenedAreas:" + str);
			
		// An empty saved string gives an empty list instead of being decoded.
		return str == string.Empty ? new ArrayList() : ((ArrayList)JSON.JsonDecode(str));
	}
	
	
	private Transform GetAreaButton(int areaID)
	{
		// ID 99 maps to beltelio_map_button. Other IDs are matched against areaButtons, and an
		// unmatched ID returns null.
		if (areaID == 99) return beltelio_map_button;
		for(int i = 0; i < areaButtons.Length; i++)
		{
			if(areaID == areaButtons[i].areaID)
			{
				return areaButtons[i].transform;
			}
		}
		return null;
	}
	
	public virtual void OnBackButtonClick()
	{
		SceneController.ContinentToMap();
	}
	
	public static void GotoMap(int areaID)
	{
		Debug.Log("GotoMap "+areaID);
		// The chosen area is stored before the scene change, so the map scene can read it.
		AreaDataModel.SetAreaID(areaID);

		SceneController.ContinentToMap();
	}
	
	
	// Use this for initialization
	public virtual void Start()
	{
		old_opened_areas = LoadOpenedAreas();
		
		foreach(AreaButton areaButton in areaButtons)
		{
			if(isOpenArea( areaButton.areaID ))
			{
				if(isOldOpendArea( areaButton.areaID ))
				{
					Debug.Log("old opend area:"+areaButton.areaID);
					areaButton.SetOpened();
				}
				else
				{
					Debug.Log("new opend area:"+areaButton.areaID);
					areaButton.SetAnimatedOpend();
				}
			}
			else
			{
				areaButton.SetLocked();
			}
		}
		
		// The pin drop is invoked by name after a one-second delay.
		Invoke( "AnimateDropPin" ,  1);
		
		CommonGUIController.GasCashSwitch(false);
		
		SaveOpenedAreas();
	}

	public virtual void OnDestroy()
	{
		CommonGUIController.GasCashSwitch(true);
	}
}
