/*
 * Builds the achievement list as a stack of page containers, each given its first title id and the
 * player's unlocked title ids (a non-int[] argument becomes null through the as cast). ListSet
 * counts the master titles, then creates a top container at id 1, a middle container for each
 * inner page and a bottom one for the last page, with input locked until all are built.
 */
using UnityEngine;
using System.Collections.Generic;
using static TitleModel;
using static UserModel;

[System.Serializable]
public class AchievementListController : BaseList {
	public AchievementItemContainer listItemTop;
	public AchievementItemContainer listItemContainer;
	public AchievementItemContainer listItemBtm;
	public Dictionary<int,Title> titles;
	public int[] myTitles;
	protected int NUM_PER_PAGE;

	public AchievementListController () {
		NUM_PER_PAGE = 9;
	}
	
	public virtual void ListSet (object myTitles) {
		this.myTitles = myTitles as int[];
		base.ListSet();
		UIManager.instance.LockInput();
		titles = GameModels.master.titles;
		int titleCount = titles.Count;
		// With nine per page, 30 titles round up to four pages: top at 1, and middle pages 1 and 2
		// at 10 and 19. The top container is created even for zero titles.
		int num_page = (int)Mathf.Ceil(titleCount / (float)NUM_PER_PAGE);
		int remaindar = titleCount % NUM_PER_PAGE;
		CreateAchivementItem( listItemTop, 1 );
		for (int page = 1 ; page < num_page - 1 ; page ++) {
			LogUtil.LogA( "page", page );
			CreateAchivementItem( listItemContainer, (page * NUM_PER_PAGE) + 1 );
		}
		// The bottom container covers the last page, after the top one. For example, 30 titles give
		// a start of 28.
		if (num_page > 1)
			CreateAchivementItem( listItemBtm, ((num_page - 1) * NUM_PER_PAGE) + 1 );
		
		UIManager.instance.UnlockInput();
	}
	
	public virtual void CreateAchivementItem ( AchievementItemContainer prefab, int start_id ) {
		AchievementItemContainer item = list.CreateItem(prefab.gameObject) as AchievementItemContainer;
		LogUtil.LogA( "CreateItem", "done" );
		item.SetUnlock( start_id, myTitles );
		LogUtil.LogA( "SetUnlock", "ok" );
	}
	
	public virtual void Main () {}
}
