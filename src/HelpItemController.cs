/*
 * Shows one help page image in a list row. OnEnable caches the parent container and replays the
 * stored model, and ItemSet swaps the image. For example, id 3 loads "Images/Help/help_3".
 */
using UnityEngine;

[System.Serializable]
public class HelpItemController : MonoBehaviour
{
	private UIListItemContainer item;
	private Transform image;
	
	private HelpModel itemData;

	public virtual void OnEnable()
	{
		GameObject parentObject = transform.parent.gameObject;
		item = (UIListItemContainer)parentObject.GetComponent("UIListItemContainer");

		if (itemData == null) return;
		ItemSet(itemData);
	}
	
	public virtual void ItemSet(HelpModel itemData)
	{
		this . itemData = itemData;
		
		int id            = itemData.id;

		image
			= item.transform.Find( "Image" );
		
		//		Set icon
		foreach ( Transform child
				in image.transform
		)	{
			// Existing children are removed first, so a reused row shows only the new image.
			Destroy(child.gameObject); // Remove old icon
		}
		
		GameObject item_icon = null;
		item_icon = GameObjectUtil.InstantiateSpriteFromPath(
				"Images/Help/help_" + id.ToString()
				,
				new Vector3(0,0,0)
				,
				image.transform
				,
				"GUI"
		);
	}
	
	public virtual void SelectButtonTap()
	{
	}
}
