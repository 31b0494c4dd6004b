using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the stack of open modal alerts. Each alert is a table of "id" (unique), "type", "target"
/// and "data" (the opener's table: "message", and "cash" for a CashCaution). The dialog's buttons
/// call YesButtonTap, NoButtonTap and OkButtonTap, which send AlertYes, AlertNo or AlertOk with the
/// top alert's table to its target; the target closes the alerts itself.
/// </summary>
public class AlertController : MonoBehaviour
{
	private static AlertController instance;
	private static int lastId;

	/// <summary>The open alerts, the top one last.</summary>
	public List<Hashtable> alerts = new List<Hashtable>();

	/// <summary>The AlertScene that holds the controller is not part of the build, so one is made when none exists.</summary>
	public static AlertController GetInstance()
	{
		if (instance == null) new GameObject("AlertController").AddComponent<AlertController>();
		return instance;
	}

	public virtual void Awake()
	{
		if (instance == null) instance = this;
	}

	/// <summary>Opens an alert on top of any open ones; the returned table is the one its answer carries.</summary>
	public virtual Hashtable OpenAlert(string type, MonoBehaviour target, Hashtable data)
	{
		Hashtable alert = new Hashtable();
		alert["id"] = ++lastId;
		alert["type"] = type;
		alert["target"] = target;
		alert["data"] = data;
		alerts.Add(alert);
		return alert;
	}

	/// <summary>Closes the top alert.</summary>
	public virtual void CloseAlert()
	{
		if (alerts.Count > 0) alerts.RemoveAt(alerts.Count - 1);
	}

	public virtual void CloseAllAlert()
	{
		alerts.Clear();
	}

	public virtual void YesButtonTap()
	{
		Answer("AlertYes");
	}

	public virtual void NoButtonTap()
	{
		Answer("AlertNo");
	}

	public virtual void OkButtonTap()
	{
		Answer("AlertOk");
	}

	/// <summary>SendMessage reaches every handler of that name on the target's object (others filter by id) and starts a coroutine handler.</summary>
	private void Answer(string message)
	{
		if (alerts.Count == 0) return;
		Hashtable alert = alerts[alerts.Count - 1];
		MonoBehaviour target = alert["target"] as MonoBehaviour;
		if (target != null) target.SendMessage(message, alert);
	}
}
