/*
 * Builds the decoration list with one row per decoration_id group, each filled by that row's
 * MapDecoItemController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MapDecoListController : BaseList
{
	private UIListItemContainer item;

	private MapDecoItemController mapDecoItemController;

	public virtual void ListSet(Dictionary<int, List<DecorationModel.Decoration>> data)
	{
		base.ListSet();
		// Input stays locked while rows are created; the dictionary's key order decides the row
		// order.
		UIManager.instance.LockInput();
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(data.Keys);
		while (enumerator.MoveNext())
		{
			int decorationId = RuntimeServices.UnboxInt32(enumerator.Current);
			List<DecorationModel.Decoration> itemData = data[decorationId];
			UnityRuntimeServices.Update(enumerator, decorationId);
			item = (UIListItemContainer)list.CreateItem(listItem);
			mapDecoItemController = (MapDecoItemController)item.transform.Find("MapDecoItemController").GetComponent("MapDecoItemController");
			mapDecoItemController.ItemSet(itemData);
		}
		UIManager.instance.UnlockInput();
	}

	public virtual void Main()
	{
	}
}
