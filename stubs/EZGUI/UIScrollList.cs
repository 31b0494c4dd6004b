// Stand-in for EZ GUI's UIScrollList, written for this project: creates its items from a prefab under itself and holds them in order.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour, IUIObject
{
	public float itemSpacing;

	[NonSerialized] List<IUIListObject> items;
	[NonSerialized] IUIListObject selected;
	[NonSerialized] float scrollPos;
	[NonSerialized] object data;
	[NonSerialized] EZValueChangedDelegate changeDelegate;

	List<IUIListObject> Items { get { return items ?? (items = new List<IUIListObject>()); } }

	public object Data { get { return data; } set { data = value; } }

	public int Count { get { return Items.Count; } }

	public IUIListObject SelectedItem { get { return selected; } }

	public float ScrollPosition { get { return scrollPos; } set { scrollPos = Mathf.Min(1, Mathf.Max(0, value)); } }

	public IUIListObject CreateItem(GameObject prefab) { return CreateItem(prefab, Count); }

	// Clones the whole prefab hierarchy under the list and inserts its IUIListObject at position.
	public IUIListObject CreateItem(GameObject prefab, int position)
	{
		if (prefab == null)
		{
			Debug.LogError("EZGUI: " + name + ".CreateItem with no prefab");
			return null;
		}
		GameObject go = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
		go.transform.parent = transform;
		// A template the host keeps inactive yields a shown row, as an (active) prefab asset would.
		if (!go.active) go.active = true;
		IUIListObject item = go.GetComponent(typeof(IUIListObject)) as IUIListObject;
		if (item == null)
		{
			Debug.LogWarning("EZGUI: list item prefab " + prefab.name + " has no list item component; adding a UIListItemContainer");
			item = go.AddComponent<UIListItemContainer>();
		}
		SetList(item, this);
		Items.Insert(Math.Max(0, Math.Min(position, Items.Count)), item);
		PositionItems();
		return item;
	}

	public IUIListObject GetItem(int index) { return index >= 0 && index < Items.Count ? Items[index] : null; }

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject item in Items)
		{
			SetList(item, null);
			Component c = item as Component;
			if (c == null) continue;
			if (destroy) Destroy(c.gameObject);
			else c.transform.parent = null;
		}
		Items.Clear();
		selected = null;
		scrollPos = 0;
	}

	public void RemoveItem(IUIListObject item, bool destroy)
	{
		int i = IndexOf(item);
		if (i < 0) return;
		Items.RemoveAt(i);
		SetList(item, null);
		if (ReferenceEquals(selected, item)) selected = null;
		Component c = item as Component;
		if (c != null)
		{
			if (destroy) Destroy(c.gameObject);
			else c.transform.parent = null;
		}
		PositionItems();
	}

	// Lays the items out top to bottom, itemSpacing apart.
	public void PositionItems()
	{
		for (int i = 0; i < Items.Count; i++)
		{
			Component c = Items[i] as Component;
			if (c != null) c.transform.localPosition = new Vector3(0f, -i * itemSpacing, 0f);
		}
	}

	/// <summary>
	/// scrollTime is ignored in this stub, and ScrollPosition jumps at once, unlike EZ GUI's
	/// UIScrollList, which scrolls to the item over scrollTime seconds.
	/// </summary>
	public void ScrollToItem(int index, float scrollTime)
	{
		int n = Items.Count;
		if (n == 0) return;
		index = Math.Max(0, Math.Min(index, n - 1));
		ScrollPosition = n > 1 ? index / (float)(n - 1) : 0f;
	}

	public void ScrollToItem(IUIListObject item, float scrollTime)
	{
		int i = IndexOf(item);
		if (i >= 0) ScrollToItem(i, scrollTime);
	}

	public void SetSelectedItem(int index) { selected = GetItem(index); }

	public void RemoveValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate -= del; }

	internal int IndexOf(IUIListObject item)
	{
		for (int i = 0; i < Items.Count; i++)
			if (ReferenceEquals(Items[i], item)) return i;
		return -1;
	}

	internal void DidSelect(IUIListObject item)
	{
		selected = item;
		if (changeDelegate != null) changeDelegate(this);
	}

	static void SetList(IUIListObject item, UIScrollList list)
	{
		if (item is UIListItem li) li.list = list;
		else if (item is UIListItemContainer lc) lc.list = list;
	}
}
