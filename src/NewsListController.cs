/*
 * Shows the player's notifications as a paged list of rows, ten per page, and lets them all be
 * confirmed at once. ResetStartIndex takes a snapshot of the user's notifications and calls
 * ClearUnnecessary. ClearUnnecessary fetches gas items and the gift inbox, drops gift notices
 * whose offer is gone, adds notices for inbox gifts that lack one, and then calls ListSet. ListSet
 * makes sure gas items and the inbox are loaded, then SetItems turns the next page of the snapshot
 * into rows and moves startIndex on. Rows with no reject button are kept so OkAll can confirm them
 * together. ListSet locks UI input and SetItems unlocks it, so the two always run as a pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class NewsListController : BaseList
{
	/// <summary>
	/// Row container created most recently, reused across notifications, so it only refers to the
	/// current row while SetItems builds it.
	/// </summary>
	private UIListItemContainer item;

	/// <summary>
	/// Controller on the row or more button created most recently; after each notification SetItems
	/// wires whichever row it points to.
	/// </summary>
	private NewsItemController newsItemController;

	/// <summary>
	/// Index in notifications of the next notice to show. A value of 0 marks the first page, which
	/// decides where rows are inserted and whether the more button is created.
	/// </summary>
	private int startIndex;

	/// <summary>
	/// Count of live notices. It starts at the snapshot's size and drops by one for each notice
	/// SetItems removes, so it can fall below notifications.Count.
	/// </summary>
	private int notifyCount;

	/// <summary>
	/// Number of notices SetItems has removed since the last reset. Adding it to notifyCount gives
	/// the snapshot size again, which the more-button and scroll checks rely on.
	/// </summary>
	private int bugDelta;

	/// <summary>
	/// Copy of the user's notifications taken at reset; removing a notice from the user leaves this
	/// list as it is, so indexes stay fixed while paging.
	/// </summary>
	private List<UpdateModel.BaseUpdate> notifications;

	/// <summary>
	/// Gift inbox from the server, keyed by offer id; a GIFT_OFFER notice gets a row only when its
	/// offer_id is a key here.
	/// </summary>
	private Dictionary<string, Hashtable> giftDict;

	/// <summary>
	/// Gas items from the server, each a Hashtable. The 1-based position of the item whose gas
	/// amount matches a gift picks that gift's icon.
	/// </summary>
	private ArrayList arrGas;

	/// <summary>
	/// Rows built without a reject button, which OkAll confirms together; HaveOkButton reports
	/// whether any remain.
	/// </summary>
	private List<NewsItemController> newsItemControllerList;

	/// <summary>
	/// Row that loads the next page; null while none is shown.
	/// </summary>
	private UIListItemContainer moreButton;

	/// <summary>
	/// Row data for the notification being processed. It is reset to null for each notice, so null
	/// means no row was built.
	/// </summary>
	private Hashtable itemData;

	public NewsListController()
	{
	}

	/**
	 * Getting Gift Dict and Arr Gas From Server
	 */
	public override void ListSet()
	{
		// Input is unlocked at the end of SetItems, which may run later from inside the server
		// callbacks.
		UIManager.instance.LockInput();
		// Either cache being missing triggers both fetches, gas items first and then the inbox,
		// because gift rows need both.
		if (RuntimeServices.EqualityOperator(this.arrGas, null) || RuntimeServices.EqualityOperator(this.giftDict, null))
		{
			GameModels.company.CallListGas(new Callback<Hashtable>(delegate(Hashtable gasData)
			{
				arrGas = gasData["items"] as ArrayList;
				GameModels.gift.CallInbox(new Callback<Dictionary<string, Hashtable>>(delegate(Dictionary<string, Hashtable> _giftDict)
				{
					giftDict = _giftDict;
					SetItems();
				}));
			}));
			// Returns at once; SetItems runs later from the inbox callback.
			return;
		}
		SetItems();
	}

	public virtual void SetItems()
	{
		LogUtil.LogA("Start Index", startIndex);
		int endIndex;
		endIndex = default(int);
		// A page holds at most ten notices. Example: startIndex 20 with notifyCount 23 gives
		// endIndex 23; startIndex 0 with notifyCount 35 gives 10.
		if (checked(startIndex + 10) <= notifyCount)
		{
			endIndex = checked(startIndex + 10);
		}
		else
		{
			endIndex = notifyCount;
		}
		LogUtil.LogA("GameModels.user.Notifications count", GameModels.user.Notifications().Count);
		LogUtil.LogA("notifications", notifications.Count);
		// Declared outside the loop because its final value, which equals endIndex, becomes the
		// next startIndex and feeds the more-button check.
		int notificationIndex = startIndex;
		for (; notificationIndex < endIndex; notificationIndex = checked(notificationIndex + 1))
		{
			int index = 0;
			// On the first page rows are appended. On later pages the last item is the more
			// button, so new rows go just before it.
			if (startIndex == 0)
			{
				index = this.ListCount();
			}
			else
			{
				index = checked(this.ListCount() - 1);
			}
			UpdateModel.BaseUpdate baseUpdate = notifications[notificationIndex];
			UpdateModel.Type type = baseUpdate.type;
			Hashtable raw = baseUpdate.raw;
			Hashtable user = null;
			string offerId = null;
			// Cleared so that a notice building no row is skipped after the switch.
			this.itemData = null;
			int cash;
			cash = default(int);
			LogUtil.LogA("type", type);
			// GAS_ADDED, ARRIVE, CHEER, OWN_CHEER, CASH_ABOUT_TO_EXPIRE and TITLE build no row
			// here.
			if (type != UpdateModel.Type.GAS_ADDED)
			{
				switch (type)
				{
				case UpdateModel.Type.ARRIVE:
					break;
				case UpdateModel.Type.CHEER:
					break;
				case UpdateModel.Type.OWN_CHEER:
					break;
				default:
					switch (type)
					{
					case UpdateModel.Type.RELAY_OFFER:
					{
						LogUtil.LogA("RELAY_OFFER", string.Empty);
						this.item = (UIListItemContainer)this.list.CreateItem(listItem, index);
						// The row prefab holds a child named NewsItemController whose component
						// fills the row from itemData.
						this.newsItemController = (NewsItemController)this.item.transform.Find("NewsItemController").GetComponent("NewsItemController");
						// offer_id and user are coerced to string and Hashtable when they arrive
						// as other types, before the casts.
						object offerIdValue = raw["offer_id"];
						if (!(offerIdValue is string))
						{
							offerIdValue = RuntimeServices.Coerce(offerIdValue, typeof(string));
						}
						offerId = (string)offerIdValue;
						object userValue = raw["user"];
						if (!(userValue is Hashtable))
						{
							userValue = RuntimeServices.Coerce(userValue, typeof(Hashtable));
						}
						user = (Hashtable)userValue;
						// Relay offers use icon 5, a colour-tagged title from the W76 word table
						// picked by the user's language, and no reject button, so the row also
						// joins newsItemControllerList.
						this.itemData = new Hashtable
						{
							{ "id", offerId },
							{ "type", type },
							{ "giftBackActiveFlag", false },
							{ "iconIndex", 5 },
							{
								"title",
								RuntimeServices.op_Addition("[#333333]", WordManager.W76[GameModels.user.Language()])
							},
							{ "userId", user["id"] },
							{ "name", user["name"] },
							{ "image", user["image"] },
							{ "rejectButtonActiveFlag", false }
						};
						this.newsItemController.ItemSet(itemData, baseUpdate);
						break;
					}
					case UpdateModel.Type.RELAY_ACCEPTED:
					{
						LogUtil.LogA("RELAY_ACCEPTED", string.Empty);
						this.item = (UIListItemContainer)this.list.CreateItem(listItem, index);
						this.newsItemController = (NewsItemController)this.item.transform.Find("NewsItemController").GetComponent("NewsItemController");
						object offerIdValue = raw["offer_id"];
						if (!(offerIdValue is string))
						{
							offerIdValue = RuntimeServices.Coerce(offerIdValue, typeof(string));
						}
						offerId = (string)offerIdValue;
						object userValue = raw["user"];
						if (!(userValue is Hashtable))
						{
							userValue = RuntimeServices.Coerce(userValue, typeof(Hashtable));
						}
						user = (Hashtable)userValue;
						// Built like a relay offer, but with icon 8 and a title from the W77
						// table.
						this.itemData = new Hashtable
						{
							{ "id", offerId },
							{ "type", type },
							{ "giftBackActiveFlag", false },
							{ "iconIndex", 8 },
							{
								"title",
								RuntimeServices.op_Addition("[#333333]", WordManager.W77[GameModels.user.Language()])
							},
							{ "userId", user["id"] },
							{ "name", user["name"] },
							{ "image", user["image"] },
							{ "rejectButtonActiveFlag", false }
						};
						this.newsItemController.ItemSet(itemData, baseUpdate);
						break;
					}
					default:
						if (type == UpdateModel.Type.CASH_ABOUT_TO_EXPIRE)
						{
							break;
						}
						if (type == UpdateModel.Type.GIFT_OFFER)
						{
							LogUtil.LogA("GIFT_OFFER", string.Empty);
							object offerIdValue = raw["offer_id"];
							if (!(offerIdValue is string))
							{
								offerIdValue = RuntimeServices.Coerce(offerIdValue, typeof(string));
							}
							offerId = (string)offerIdValue;
							object userValue = raw["user"];
							if (!(userValue is Hashtable))
							{
								userValue = RuntimeServices.Coerce(userValue, typeof(Hashtable));
							}
							user = (Hashtable)userValue;
							// A gift no longer in the inbox is dropped from the user's notices
							// with no row. notifyCount and bugDelta move together so their sum
							// stays at the snapshot size, and the on-screen count is refreshed.
							if (!this.giftDict.ContainsKey(offerId))
							{
								GameModels.user.RemoveNotification(baseUpdate);
								this.notifyCount = checked(this.notifyCount - 1);
								this.bugDelta = checked(this.bugDelta + 1);
								LogUtil.LogA("GIFT_OFFER Missing key", offerId);
								NewsController.Instance().countText.Text = this.notifyCount.ToString();
								continue;
							}
							else
							{
								// The sender shown comes from the inbox entry, not from the
								// notice's own raw user.
								Hashtable gift = this.giftDict[offerId];
								object giftUserValue = gift["user"];
								if (!(giftUserValue is Hashtable))
								{
									giftUserValue = RuntimeServices.Coerce(giftUserValue, typeof(Hashtable));
								}
								user = (Hashtable)giftUserValue;
								this.item = (UIListItemContainer)this.list.CreateItem(listItem, index);
								this.newsItemController = (NewsItemController)this.item.transform.Find("NewsItemController").GetComponent("NewsItemController");
								Debug.Log(RuntimeServices.op_Addition("ギフト offer_id : ", offerId));
								Debug.Log(gift["type"]);
								Debug.Log(gift["decoration_id"]);
								Debug.Log(gift["id"]);
								Debug.Log(gift["gift_id"]);
								Debug.Log(gift["offered_at"]);
								Debug.Log(gift["name"]);
								Debug.Log(user["id"]);
								Debug.Log(user["name"]);
								Debug.Log(user["image"]);
								// Gift rows show a red GIFT label followed by the gift name, with
								// both the gift-back and reject buttons. The gift type picks the
								// icon: decoration uses -1 and also passes decoration_id, and
								// help_ticket uses 0.
								object giftType = gift["type"];
								if (RuntimeServices.EqualityOperator(giftType, "decoration"))
								{
									LogUtil.LogA("decoration", string.Empty);
									this.itemData = new Hashtable
									{
										{ "id", offerId },
										{ "type", type },
										{ "giftBackActiveFlag", true },
										{ "iconIndex", -1 },
										{
											"title",
											RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("[#e12f2f]", "GIFT "), "[#333333]"), gift["name"])
										},
										{ "userId", user["id"] },
										{ "name", user["name"] },
										{ "image", user["image"] },
										{ "rejectButtonActiveFlag", true },
										{ "decoration_id", gift["decoration_id"] }
									};
									this.newsItemController.ItemSet(itemData, baseUpdate);
								}
								else if (RuntimeServices.EqualityOperator(giftType, "gas"))
								{
									LogUtil.LogA("gas", string.Empty);
									// Defaults to 1 when no gas item matches. Example: items with
									// gas 100, 500 and 1000 and a gift of 500 stop at i = 1,
									// giving icon 2.
									int gasIconIndex = 1;
									int giftGas = RuntimeServices.UnboxInt32(gift["gas"]);
									for (int i = 0; i < arrGas.Count; i = checked(i + 1))
									{
										object gasItemValue = arrGas[i];
										if (!(gasItemValue is Hashtable))
										{
											gasItemValue = RuntimeServices.Coerce(gasItemValue, typeof(Hashtable));
										}
										Hashtable gasItem = (Hashtable)gasItemValue;
										if (RuntimeServices.EqualityOperator(giftGas, gasItem["gas"]))
										{
											gasIconIndex = checked(i + 1);
											break;
										}
									}
									this.itemData = new Hashtable
									{
										{ "id", offerId },
										{ "type", type },
										{ "giftBackActiveFlag", true },
										{ "iconIndex", gasIconIndex },
										{
											"title",
											RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("[#e12f2f]", "GIFT "), "[#333333]"), gift["name"])
										},
										{ "userId", user["id"] },
										{ "name", user["name"] },
										{ "image", user["image"] },
										{ "rejectButtonActiveFlag", true }
									};
									this.newsItemController.ItemSet(itemData, baseUpdate);
								}
								else if (RuntimeServices.EqualityOperator(giftType, "help_ticket"))
								{
									LogUtil.LogA("help_ticket", string.Empty);
									this.itemData = new Hashtable
									{
										{ "id", offerId },
										{ "type", type },
										{ "giftBackActiveFlag", true },
										{ "iconIndex", 0 },
										{
											"title",
											RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("[#e12f2f]", "GIFT "), "[#333333]"), gift["name"])
										},
										{ "userId", user["id"] },
										{ "name", user["name"] },
										{ "image", user["image"] },
										{ "rejectButtonActiveFlag", true }
									};
									this.newsItemController.ItemSet(itemData, baseUpdate);
								}
							}
						}
						else
						{
							if (type == UpdateModel.Type.GIFT_REFUNDED)
							{
								// Refunds build no row. The coins are added to the user's balance
								// and the notice is removed, counted the same way as a missing
								// gift.
								int refundedCoin = RuntimeServices.UnboxInt32(raw["refunded_coin"]);
								LogUtil.LogA("refunded_coin", refundedCoin);
								int coin = GameModels.user.Coin();
								GameModels.user.Coin(checked(coin + refundedCoin));
								GameModels.user.RemoveNotification(baseUpdate);
								this.notifyCount = checked(this.notifyCount - 1);
								this.bugDelta = checked(this.bugDelta + 1);
								NewsController.Instance().countText.Text = this.notifyCount.ToString();
								continue;
							}
							if (type == UpdateModel.Type.PARTNER_OFFER)
							{
								LogUtil.LogA("PARTNER_OFFER", string.Empty);
								this.item = (UIListItemContainer)this.list.CreateItem(listItem, index);
								this.newsItemController = (NewsItemController)this.item.transform.Find("NewsItemController").GetComponent("NewsItemController");
								object offerIdValue = raw["offer_id"];
								if (!(offerIdValue is string))
								{
									offerIdValue = RuntimeServices.Coerce(offerIdValue, typeof(string));
								}
								offerId = (string)offerIdValue;
								object userValue = raw["user"];
								if (!(userValue is Hashtable))
								{
									userValue = RuntimeServices.Coerce(userValue, typeof(Hashtable));
								}
								user = (Hashtable)userValue;
								// Partner offers use icon 4 and a title from W80, and show a
								// reject button, so OkAll does not confirm them.
								this.itemData = new Hashtable
								{
									{ "id", offerId },
									{ "type", type },
									{ "giftBackActiveFlag", false },
									{ "iconIndex", 4 },
									{
										"title",
										RuntimeServices.op_Addition("[#333333]", WordManager.W80[GameModels.user.Language()])
									},
									{ "userId", user["id"] },
									{ "name", user["name"] },
									{ "image", user["image"] },
									{ "rejectButtonActiveFlag", true }
								};
								this.newsItemController.ItemSet(itemData, baseUpdate);
							}
							else if (type == UpdateModel.Type.PARTNER_ACCEPTED)
							{
								LogUtil.LogA("PARTNER_ACCEPTED", string.Empty);
								this.item = (UIListItemContainer)this.list.CreateItem(listItem, index);
								this.newsItemController = (NewsItemController)this.item.transform.Find("NewsItemController").GetComponent("NewsItemController");
								object offerIdValue = raw["offer_id"];
								if (!(offerIdValue is string))
								{
									offerIdValue = RuntimeServices.Coerce(offerIdValue, typeof(string));
								}
								offerId = (string)offerIdValue;
								object userValue = raw["user"];
								if (!(userValue is Hashtable))
								{
									userValue = RuntimeServices.Coerce(userValue, typeof(Hashtable));
								}
								user = (Hashtable)userValue;
								// Partner acceptances use icon 7, a title from W81 and no reject
								// button.
								this.itemData = new Hashtable
								{
									{ "id", offerId },
									{ "type", type },
									{ "giftBackActiveFlag", false },
									{ "iconIndex", 7 },
									{
										"title",
										RuntimeServices.op_Addition("[#333333]", WordManager.W81[GameModels.user.Language()])
									},
									{ "userId", user["id"] },
									{ "name", user["name"] },
									{ "image", user["image"] },
									{ "rejectButtonActiveFlag", false }
								};
								this.newsItemController.ItemSet(itemData, baseUpdate);
							}
							else
							{
								if (type == UpdateModel.Type.TITLE)
								{
									break;
								}
								if (type == UpdateModel.Type.NATIVE_PURCHASE_COMPLETED)
								{
									this.item = (UIListItemContainer)this.list.CreateItem(listItem, index);
									this.newsItemController = (NewsItemController)this.item.transform.Find("NewsItemController").GetComponent("NewsItemController");
									cash = RuntimeServices.UnboxInt32(raw["cash"]);
									Debug.Log(type);
									Debug.Log(cash);
									// Purchase rows carry no id, userId or sender. They use icon
									// 10, and the title holds the cash amount formatted by
									// FormatterUtil.comma.
									this.itemData = new Hashtable
									{
										{ "id", string.Empty },
										{ "type", type },
										{ "giftBackActiveFlag", false },
										{ "iconIndex", 10 },
										{
											"title",
											RuntimeServices.op_Addition(RuntimeServices.op_Addition("Processing '", FormatterUtil.comma(cash)), " Cash' purchase.")
										},
										{ "name", string.Empty },
										{ "image", string.Empty },
										{ "rejectButtonActiveFlag", false }
									};
									this.newsItemController.ItemSet(itemData, baseUpdate);
								}
								else if (type == UpdateModel.Type.NATIVE_CASH_ADDED)
								{
									this.item = (UIListItemContainer)this.list.CreateItem(listItem, index);
									this.newsItemController = (NewsItemController)this.item.transform.Find("NewsItemController").GetComponent("NewsItemController");
									cash = RuntimeServices.UnboxInt32(raw["cash"]);
									Debug.Log(type);
									Debug.Log(cash);
									this.itemData = new Hashtable
									{
										{ "id", string.Empty },
										{ "type", type },
										{ "giftBackActiveFlag", false },
										{ "iconIndex", 10 },
										{
											"title",
											RuntimeServices.op_Addition(RuntimeServices.op_Addition("'", FormatterUtil.comma(cash)), " Cash' purchase completed successfully.")
										},
										{ "name", string.Empty },
										{ "image", string.Empty },
										{ "rejectButtonActiveFlag", false }
									};
									this.newsItemController.ItemSet(itemData, baseUpdate);
								}
							}
						}
						break;
					}
					break;
				}
			}
			// Only a notification that built a row (and so set itemData) wires that row's controller;
			// one with no row leaves the previous row alone.
			if (this.itemData == null)
			{
				continue;
			}
			// Lets the row call back into this list.
			this.newsItemController.SetNewsListController(this);
			// Rows without a reject button are collected for OkAll.
			if (!RuntimeServices.UnboxBoolean(this.itemData["rejectButtonActiveFlag"]))
			{
				newsItemControllerList.Add(newsItemController);
			}
		}
		LogUtil.LogA("news list ok button count", newsItemControllerList.Count);
		// Runs after every page, including a page that built no rows.
		NewsController.Instance().ShowOkAllButton();
		// The more button is created once, on the first page, and only when more than ten notices
		// are live. It is appended after that page's rows.
		if (notifyCount > 10 && this.moreButton == null && startIndex == 0)
		{
			this.moreButton = (UIListItemContainer)this.list.CreateItem(listItem);
			this.newsItemController = (NewsItemController)this.moreButton.transform.Find("NewsItemController").GetComponent("NewsItemController");
			this.newsItemController.SetMoreButton(this);
		}
		// Compares against notifyCount + bugDelta, the snapshot size, because removed notices were
		// still visited. Example: with 25 notices, a last page from 20 to 25 that removed two
		// gives 23 + 2 = 25, so the button is removed.
		if (notificationIndex >= checked(notifyCount + bugDelta))
		{
			LogUtil.LogA("Remove More Button", string.Empty);
			if ((bool)this.moreButton)
			{
				this.ListRemoveItem(this.moreButton);
				this.moreButton = null;
			}
		}
		// Scrolls back from the new page's first row by two rows plus the number of removed
		// notices. Example: startIndex 10 and bugDelta 1 scroll to item 7. A startIndex from 1 to
		// 2 + bugDelta leaves the scroll where it is.
		if (startIndex > checked(2 + bugDelta))
		{
			this.list.ScrollToItem(checked(startIndex - (2 + bugDelta)), 0f);
		}
		else if (startIndex == 0)
		{
			this.list.ScrollToItem(0, 0f);
		}
		// After the loop this equals endIndex, so the next call carries on from there.
		startIndex = notificationIndex;
		UIManager.instance.UnlockInput();
	}

	public virtual void ResetStartIndex()
	{
		// Clears the paging state and both caches before ClearUnnecessary refills them.
		bugDelta = 0;
		startIndex = 0;
		giftDict = null;
		arrGas = null;
		moreButton = null;
		newsItemControllerList = new List<NewsItemController>();
		// A new list is built so that later RemoveNotification calls do not shift the indexes
		// SetItems uses.
		notifications = new List<UpdateModel.BaseUpdate>(GameModels.user.Notifications());
		notifyCount = notifications.Count;
		this.ClearUnnecessary();
	}

	/// <summary>
	/// Fetches gas items and then the gift inbox, removes gift notices whose offer is gone, and adds
	/// a notice for each inbox gift that lacks one. It then rebuilds the snapshot and the list.
	/// </summary>
	public virtual void ClearUnnecessary()
	{
		// Fetches both again even when the caches are already set, unlike ListSet.
		GameModels.company.CallListGas(new Callback<Hashtable>(delegate(Hashtable gasData)
		{
			arrGas = gasData["items"] as ArrayList;
			GameModels.gift.CallInbox(new Callback<Dictionary<string, Hashtable>>(delegate(Dictionary<string, Hashtable> _giftDict)
			{
				giftDict = _giftDict;
				float startTime = Time.time;
				List<string> offerIds = new List<string>();
				// GIFT_OFFER notices whose offer is in the inbox are recorded in offerIds. Those
				// with a missing offer are removed from the user's notices but stay in the
				// snapshot until it is rebuilt below.
				for (int m = 0; m < notifyCount; m = checked(m + 1))
				{
					UpdateModel.BaseUpdate baseUpdate = notifications[m];
					UpdateModel.Type type = baseUpdate.type;
					Hashtable raw = baseUpdate.raw;
					string key = null;
					switch (type)
					{
					case UpdateModel.Type.GIFT_OFFER:
					{
						object offerIdValue = raw["offer_id"];
						if (!(offerIdValue is string))
						{
							offerIdValue = RuntimeServices.Coerce(offerIdValue, typeof(string));
						}
						key = (string)offerIdValue;
						if (!this.giftDict.ContainsKey(key))
						{
							GameModels.user.RemoveNotification(baseUpdate);
							LogUtil.LogA("GIFT_OFFER Missing key", key);
						}
						else
						{
							offerIds.Add(key);
						}
						break;
					}
					case UpdateModel.Type.GIFT_REFUNDED:
					{
						int refundedCoin = RuntimeServices.UnboxInt32(raw["refunded_coin"]);
						LogUtil.LogA("Refunded_Coin", refundedCoin);
						// The notice is kept for SetItems, which credits the coins and removes it.
						break;
					}
					default:
						continue;
					}
				}
				// Each inbox gift whose id is not among those offer ids gets a new gift_offer
				// notice built from its id, user and offered_at. UpdateModel.Create sets its
				// showMode, and only NEWS notices are added.
				foreach (KeyValuePair<string, Hashtable> keyValuePair in giftDict)
				{
					object giftIdValue = keyValuePair.Value["id"];
					if (!(giftIdValue is string))
					{
						giftIdValue = RuntimeServices.Coerce(giftIdValue, typeof(string));
					}
					string giftId = (string)giftIdValue;
					if (!offerIds.Contains(giftId))
					{
						Hashtable noticeData = new Hashtable();
						noticeData.Add("type", "gift_offer");
						noticeData.Add("offer_id", keyValuePair.Value["id"]);
						noticeData.Add("user", keyValuePair.Value["user"]);
						noticeData.Add("time", keyValuePair.Value["offered_at"]);
						UpdateModel.BaseUpdate notice = UpdateModel.Create(noticeData);
						if (notice.showMode == UpdateModel.ShowMode.NEWS)
						{
							GameModels.user.AddNotification(notice);
							LogUtil.LogA("news came", string.Empty);
						}
						else
						{
							Debug.Log("bugs");
						}
					}
				}
				offerIds = null;
				LogUtil.LogA("time clear gift & refund", Time.time - startTime);
				// The snapshot is taken again so the notices removed or added above are counted
				// before paging starts.
				notifications = new List<UpdateModel.BaseUpdate>(GameModels.user.Notifications());
				notifyCount = notifications.Count;
				NewsController.Instance().countText.Text = notifyCount.ToString();
				NewsController.Instance().SetNotOkAllButtonTapFlag();
				// base.ListSet runs first. This class's ListSet then finds both caches loaded and
				// calls SetItems straight away.
				base.ListSet();
				this.ListSet();
			}));
		}));
	}

	public virtual void OkAll()
	{
		SoundManager.SE("select");
		NewsItemController newsItemController;
		// OkButtonTap is called on each row in list order, then the list is emptied so
		// HaveOkButton returns false.
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(this.newsItemControllerList);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is NewsItemController))
			{
				current = RuntimeServices.Coerce(current, typeof(NewsItemController));
			}
			newsItemController = (NewsItemController)current;
			newsItemController.OkButtonTap();
			UnityRuntimeServices.Update(enumerator, newsItemController);
		}
		this.newsItemControllerList.Clear();
	}

	public virtual List<NewsItemController> NewsItemControllerList()
	{
		return newsItemControllerList;
	}

	public virtual bool HaveOkButton()
	{
		return newsItemControllerList.Count > 0;
	}

	public virtual void Main()
	{
	}

	/// <summary>
	/// Adapts an Action&lt;T&gt; to the Boo ICallable the model calls take. Call passes args[0]
	/// cast to T and returns null, so the first argument must be a T.
	/// </summary>
	private sealed class Callback<T> : Boo.Lang.ICallable
	{
		private readonly Action<T> action;

		public Callback(Action<T> action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action((T)args[0]);
			return null;
		}
	}
}
