/*
 * Shows one row of up to nine achievement slots and opens a detail window for a slot whose
 * achievement is in the opened list. SetUnlock stores the row's first achievement index and the
 * opened indices, then puts an icon on each button whose achievement falls inside this row. The
 * nine click handlers turn a button number back into an achievement index, check it against the
 * stored list, and spawn an AchievementWindow for the matching title. SetUnlock must run before
 * any click, because the handlers read the fields it sets.
 */
using UnityEngine;
using System;

[Serializable]
public class AchievementItemContainer : UIListItemContainer
{
	/// <summary>
	/// Multiplies each spawned icon's own scale, so icons come out smaller than the loaded sprite.
	/// </summary>
	private static float				IMAGE_SCALE = 0.78125f;
	public AchievementWindow			window;
	public UIButton[]					buttons;

	private int							_startedIndex;
	private int[]						_openedItems;
		
	public virtual void SetUnlock( int startIndex, int[] openedItems )
	{
		_startedIndex = startIndex;
		_openedItems = openedItems;
		// The row covers startIndex to startIndex + 8. For example, startIndex 18 with openedItems
		// {3, 20, 27} places only 20, on buttons[2]; 27 equals endIndex and is skipped.
		int endIndex = startIndex + 9;
		LogUtil.LogA("openedItems length", openedItems.Length);
		for(int i = 0; i < openedItems.Length; i++) {
			LogUtil.LogA("openedItems index", i);
			int openedItem = openedItems[i];
			if( startIndex <= openedItem && openedItem < endIndex ) {
				string path = "Images/Achievement/" + openedItem;
				int itemIndex = openedItem - startIndex;
				UIButton button = buttons[itemIndex];
				Debug.Log(path);
				var item = GameObjectUtil.InstantiateSpriteFromPath(path, new Vector3(0,0,-1), button.transform, "GUI");
				item.transform.localScale = item.transform.localScale * IMAGE_SCALE;
			}
		}
		
	}
	
	public virtual void OnButtonClick0()
	{
		// Each handler adds its own button number to the row start, so button k maps to
		// achievement _startedIndex + k.
		openWindow(_startedIndex + 0);
	}
	
	public virtual void OnButtonClick1()
	{
		openWindow(_startedIndex + 1);
	}
	
	public virtual void OnButtonClick2()
	{
		openWindow(_startedIndex + 2);
	}
	
	public virtual void OnButtonClick3()
	{
		openWindow(_startedIndex + 3);
	}
	
	public virtual void OnButtonClick4()
	{
		openWindow(_startedIndex + 4);
	}
	
	public virtual void OnButtonClick5()
	{
		openWindow(_startedIndex + 5);
	}
	
	public virtual void OnButtonClick6()
	{
		openWindow(_startedIndex + 6);
	}
	
	public virtual void OnButtonClick7()
	{
		openWindow(_startedIndex + 7);
	}
	
	public virtual void OnButtonClick8()
	{
		openWindow(_startedIndex + 8);
	}
	
	private void openWindow(int index)
	{
		// The window opens only when AchievementWindow.IsShield is off and the index is in the
		// opened list; otherwise only the "cant_select" sound plays.
		if (!AchievementWindow.IsShield && isOpened(index))
		{
			SoundManager.SE ("select");
			Debug.Log("openWindow" + index);
			AchievementWindow achievementWindow = Instantiate(window, new Vector3(0, 0, -2), Quaternion.identity) as AchievementWindow;
            // Titles are looked up by the achievement index itself, so master.titles must use the
            // same numbering as the images under Images/Achievement.
            TitleModel.Title title = GameModels.master.titles[index];
			achievementWindow.SetTitle(title);
		}
		else
		{
			SoundManager.SE("cant_select");
		}
	}
	
	private bool isOpened(int index)
	{
		for(int i = 0; i < _openedItems.Length; i++)
		{
			if( _openedItems[i] == index)
			{
				return true;
			}
		}
		return false;
	}

}
