/*
 * Builds the partner list. After base.ListSet, input is locked while one list item is created per
 * partner. Each item's UserCard is moved to the local origin and filled by its UserItemController,
 * and each partner is added to GameModels.user as a UserModel.User.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserListController : BaseList
{
	private UIListItemContainer item;
	private UserItemController userItemController;
	private Transform userCard;
	private PartnerModel.Partner partner;
	
	//BaseList非表示用
	public virtual void Start()
	{
	}
	
	
	//リスト設定
	public virtual void ListSet(List<PartnerModel.Partner> partners)
	{
		base.ListSet();
		
		//入力禁止
		UIManager.instance.LockInput();
		
		//アイテムの個数分追加
		int count = partners.Count;
		
		// With an empty list no items are created, but input is still locked and then unlocked.
		for (int i = 0; i < count; i++) {
			item = list.CreateItem(listItem) as UIListItemContainer;
			
			userCard = item.transform.Find("UserCard");
			userCard.transform.localPosition = new Vector3(0,0,0);
			partner = partners[i];
			userItemController = userCard.transform.Find("UserItemController").GetComponent("UserItemController") as UserItemController;
			
			userItemController.ItemSet(partner);
			GameModels.user.AddUser((UserModel.User)partner);
		}
		
		//入力開始
		UIManager.instance.UnlockInput();
	}
	
	//削除
	public override void OnDestroy()
	{
	}
}
