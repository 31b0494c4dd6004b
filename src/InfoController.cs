/*
 * Shows update messages one at a time in a panel. While nothing is shown, Update polls
 * UIUpdateManager.Info every CHECK_INTERVAL seconds. InfoUpdate starts a chain of Info coroutines
 * over a log: each shows the head entry, calls UIUpdateManager.InfoDel, waits WAIT_FOR_SECONDS and
 * hands over to NextInfo. onFlag marks a chain in progress and blocks both polling and new chains
 * until Off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class InfoController : MonoBehaviour
{
	public UIInteractivePanel panel;

	public PackedSprite icon;

	public SpriteText infoText;

	/// <summary>
	/// Seconds each message stays up before the next one or before hiding.
	/// </summary>
	private float WAIT_FOR_SECONDS = 2f;

	/// <summary>
	/// Seconds between polls while nothing is shown.
	/// </summary>
	private float CHECK_INTERVAL = 10f;

	private float count_interval;

	private bool onFlag;

	private static InfoController instance;

	public static InfoController GetInstance()
	{
		return instance;
	}

	public virtual void Awake()
	{
		// Only the first instance becomes the singleton and gets its countdown set.
		if (instance != null)
		{
			return;
		}
		instance = this;
		count_interval = CHECK_INTERVAL;
	}

	public virtual void Update()
	{
		// The poll countdown pauses while a message is shown.
		if (onFlag)
		{
			return;
		}
		if (!(count_interval <= 0f))
		{
			count_interval -= Time.deltaTime;
			return;
		}
		UIUpdateManager.Info();
		count_interval = CHECK_INTERVAL;
	}

	public virtual void Format()
	{
		infoText.Text = string.Empty;
	}

	public virtual void On()
	{
		onFlag = true;
		panel.BringIn();
	}

	public virtual void Off()
	{
		onFlag = false;
		panel.Dismiss();
		Format();
	}

	public static void InfoUpdate(List<UpdateModel.BaseUpdate> log)
	{
		// A new log that arrives while a chain is showing is not shown by this call.
		if (!(instance == null) && !instance.onFlag && !RuntimeServices.EqualityOperator(log, null) && log.Count > 0)
		{
			instance.StartCoroutine(instance.Info(log));
		}
	}

	public virtual IEnumerator Info(List<UpdateModel.BaseUpdate> log)
	{
		// During a scene wipe the chain stops and any shown message is hidden, but the remaining
		// entries stay in log.
		if (WipeController.GetWipeingFlag())
		{
			if (onFlag)
			{
				Off();
			}
			yield break;
		}
		// Only the head entry is shown. A type with no case leaves the previous text and panel
		// state, yet the chain still waits and moves on.
		UpdateModel.BaseUpdate update = log[0];
		UpdateModel.Type type = update.type;
		Hashtable raw = update.raw;
		switch (type)
		{
		case UpdateModel.Type.ARRIVE:
			icon.PlayAnim("State", 3);
			infoText.Text = (string)WordManager.W74[GameModels.user.Language()];
			On();
			break;
		case UpdateModel.Type.CHEER:
		{
			Hashtable user = (Hashtable)raw["user"];
			icon.PlayAnim("State", 2);
			infoText.Text = WordManager.W75[GameModels.user.Language()] + " from " + user["name"];
			On();
			break;
		}
		case UpdateModel.Type.CASH_ABOUT_TO_EXPIRE:
			icon.PlayAnim("State", 0);
			infoText.Text = (string)WordManager.W78[GameModels.user.Language()];
			On();
			break;
		case UpdateModel.Type.GIFT_REFUNDED:
			icon.PlayAnim("State", 0);
			infoText.Text = WordManager.W99[GameModels.user.Language()] + string.Empty + raw["refunded_coin"];
			On();
			break;
		case UpdateModel.Type.TITLE:
		{
			icon.PlayAnim("State", 1);
			TitleModel.Title title = GameModels.master.titles[RuntimeServices.UnboxInt32(raw["title"])];
			infoText.Text = "Get " + title.name;
			On();
			break;
		}
		}
		UIUpdateManager.InfoDel();
		yield return new WaitForSeconds(WAIT_FOR_SECONDS);
		// The chain continues while log holds entries and hides the panel once it is empty.
		NextInfo(log);
	}

	public virtual void NextInfo(List<UpdateModel.BaseUpdate> log)
	{
		if (log.Count > 0)
		{
			StartCoroutine(Info(log));
		}
		else
		{
			Off();
		}
	}

	public virtual void Main()
	{
	}
}
