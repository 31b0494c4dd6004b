// What the tests build in place of a scene's objects, and how they read lists, requests and alerts (shared by the job tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Scenes
{
	public class Probe : MonoBehaviour
	{
		public List<object> seen = new List<object>();
		public void On(object value) { seen.Add(value); }
	}

	// "Name:Component:Component" under parent; with no parent, made inactive (before its components, so nothing wakes under it).
	public static GameObject Make(Transform parent, string spec)
	{
		string[] p = spec.Split(':');
		var go = new GameObject(p[0]);
		if (parent != null) go.transform.parent = parent;
		else go.active = false;
		foreach (string c in p.Skip(1)) go.AddComponent(c);
		return go;
	}

	public static T Make<T>(Transform parent, string spec) where T : Component { return Make(parent, spec).GetComponent<T>(); }

	// A move to the map (SceneController.MapToMap unless another is given), its scenes built as they load; SceneController puts them under /TempScenes.
	public static void ToMap(Action mapScene, Action mapGuiScene = null, Action move = null)
	{
		Engine.SceneBuilders["MapScene"] = mapScene;
		Engine.SceneBuilders["MapGUIScene"] = mapGuiScene;
		int n = Engine.LoadedScenes.Count;
		(move ?? SceneController.MapToMap)();
		try { Xunit.Assert.True(Host.Run(() => Engine.LoadedScenes.Skip(n).Contains("MapScene")) && Host.Settle()); }
		finally { Engine.SceneBuilders.Remove("MapScene"); Engine.SceneBuilders.Remove("MapGUIScene"); }
	}

	// The inspector's references of an engine or EZ GUI type that are still unset: a child holding each.
	public static T Fill<T>(T c) where T : Component
	{
		foreach (var f in c.GetType().GetFields()) {
			var t = f.FieldType;
			if (f.IsStatic || t.Assembly == typeof(GameModels).Assembly) continue;
			var v = f.GetValue(c);
			if (t == typeof(Transform[])) {
				if (v == null || ((Array)v).Length == 0) f.SetValue(c, Enumerable.Range(0, 3).Select(i => Make(c.transform, f.Name + i).transform).ToArray());
			} else if (v == null || v is UnityEngine.Object o && !o) {
				if (t == typeof(GameObject)) f.SetValue(c, Make(c.transform, f.Name));
				else if (t == typeof(Transform)) f.SetValue(c, Make(c.transform, f.Name).transform);
				else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) f.SetValue(c, Make(c.transform, f.Name).AddComponent(t));
			}
		}
		return c;
	}

	// A panel manager under parent with its panels ("Panel" or "Panel/Inner").
	public static UIPanelManager Panels(Transform parent, string name, params string[] names)
	{
		var m = Make<UIPanelManager>(parent, name + ":UIPanelManager");
		foreach (var n in names) {
			int slash = n.LastIndexOf('/');
			Make(slash < 0 ? m.transform : m.transform.Find(n.Substring(0, slash)), n.Substring(slash + 1) + ":UIInteractivePanel");
		}
		return m;
	}

	// A list row as its prefab: a container with the named parts, kept inactive so that only the list's copies wake.
	public static GameObject Row(Transform parent, string name, params string[] parts)
	{
		var row = Make(parent, name + ":UIListItemContainer");
		row.active = false;
		foreach (string part in parts) {
			int slash = part.LastIndexOf('/');
			Make(slash < 0 ? row.transform : row.transform.Find(part.Substring(0, slash)), part.Substring(slash + 1));
		}
		return row;
	}

	public static Transform Item(UIScrollList list, int i) { return ((Component)list.GetItem(i)).transform; }
	public static string Text(UIScrollList list, int i, string path) { return Item(list, i).Find(path).GetComponent<SpriteText>().Text; }
	public static Hashtable Sent(string method) { return (Hashtable)JSON.JsonDecode(Host.Server.Requests.Last(r => r.method == method).json); }
	public static string Word(Hashtable w) { return (string)w[GameModels.user.Language()]; }
	public static string AlertMessage() { return (string)((Hashtable)Host.TopAlert()["data"])["message"]; }

	// The news list of MapGUIScene, its row as the prefab holds it.
	public static NewsListController NewsList(Transform t)
	{
		var list = Make<NewsListController>(t, "NewsList:NewsListController");
		list.list = Make<UIScrollList>(list.transform, "List:UIScrollList");
		list.listItem = Row(t, "NewsItem", "NewsItemController:NewsItemController:NewsItemAlertController", "GiftBack", "Icon:PackedSprite",
			"TitleText:SpriteText", "NameText:SpriteText", "FromLabel:SpriteText", "AcceptButton", "RejectButton", "OkButton", "MoreButton",
			"GoMapButton", "ActionLabel:PackedSprite", "GetPoint:Animation", "GetPoint/ExpText:SpriteText", "GetPoint/TrustText:SpriteText", "ImageBox");
		var item = list.listItem.transform.Find("NewsItemController");
		item.GetComponent<NewsItemController>().newsItemAlertController = item.GetComponent<NewsItemAlertController>();
		return list;
	}

	public static NewsItemController NewsItem(NewsController news, int i) { return Item(news.newsListController.list, i).Find("NewsItemController").GetComponent<NewsItemController>(); }

	// The news row's action label as "anim frame", null while none is shown.
	public static string Label(NewsController news, int i)
	{
		var label = Item(news.newsListController.list, i).Find("ActionLabel").GetComponent<PackedSprite>();
		return label.CurrentAnim == null ? null : label.CurrentAnim + " " + label.CurrentFrame;
	}
}
