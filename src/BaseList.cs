/*
 * Base for scroll-list screens. It wraps a UIScrollList, empties it and unhooks ListSelect when
 * reset or destroyed, and records the selected item, index and data when a selection arrives.
 */
using UnityEngine;

[System.Serializable]
public class BaseList : MonoBehaviour {
	
	public UIScrollList list;
	public GameObject listItem;
	public Color itemTextColor;
	
	[HideInInspector]
	public string itemTextColorHex;

	[HideInInspector]
	public UIListItem 	selectedItem;
	[HideInInspector]
	public int 					selectedIndex;
	[HideInInspector]
	public object 			selectedData;
	
	public virtual void OnDestroy() {
		this.ListFormat();
	}

	public virtual void ListFormat() {
		// Returns early when no list is assigned or it is already destroyed, as can happen during
		// OnDestroy.
		if( !list ) return ;
		
		list.ClearList( true );
		
		list.RemoveValueChangedDelegate( this.ListSelect );
	}
	
	public virtual void ListSelectPositionFormat() {
		this.list.ScrollPosition = 0;
		this.list.SetSelectedItem( -1 );
	}
	
	public virtual void ListSet()
	{
		// Scroll and selection are reset before the items are cleared, and the hex form of
		// itemTextColor is cached afterward.
		ListSelectPositionFormat();
		ListFormat();
		itemTextColorHex = ColorUtil.RGBToHex(itemTextColor);
	}

	public virtual void ListSelect( IUIObject obj)
	{
		SoundManager.SE("select");
		selectedItem = ( UIListItem )list.SelectedItem;
		selectedIndex = list.SelectedItem.Index;
		selectedData = list.SelectedItem.Data;
	}
	
	public virtual void ListRemoveItem( IUIListObject obj)
	{
		list.RemoveItem( obj, true );
	}
	
	public virtual void ListScrollToItem( IUIListObject obj ) {
		
		list.ScrollToItem( obj, 0);
		
	}
	
	public virtual int ListCount()
	{
		return list.Count;
	}
}
