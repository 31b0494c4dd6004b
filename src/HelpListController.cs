/*
 * Builds one help row for each entry of listModel, in array order, on top of the base list setup.
 */
using UnityEngine;

[System.Serializable]
public class HelpListController : BaseList
{
	private UIListItemContainer item;
	private HelpItemController helpItemController;

	public HelpModel[] listModel;

	public override void ListSet()
	{
		base.ListSet();
		// Input stays locked while the rows are created in a single synchronous loop, and is
		// unlocked right after.
		UIManager.instance.LockInput();
	    for (int i = 0; i < listModel.Length; i++)
		{
			item = (UIListItemContainer)list.CreateItem(listItem);
			helpItemController = (HelpItemController)item.transform.Find("HelpItemController").GetComponent("HelpItemController");
			helpItemController.ItemSet(listModel[i]);
		}
		UIManager.instance.UnlockInput();
	}
}
