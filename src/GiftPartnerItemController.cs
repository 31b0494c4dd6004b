/*
 * Fills one row of a partner list from a HelpablePartner: its name, its profile icon, and whether
 * the partner is available and online. Both states are shown by moving child objects along local z
 * rather than enabling or disabling them. OnEnable caches the parent container and replays the
 * last partner. SelectButtonTap sends the partner and the select toggle's state as
 * GiftPartnerSelectedEvent.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GiftPartnerItemController : MonoBehaviour {

	private UIListItemContainer item;
	private SpriteText partnerText;
	
	private Transform imageBox;
	private Transform usedBack;
	private Transform selectButton;
	private SpriteText notSelectLabel;
	private Transform onlineLabel;
	
	private PartnerModel.HelpablePartner itemData;

	public virtual void OnEnable()
	{
		GameObject parentObject = transform.parent.gameObject;
		item = (UIListItemContainer)parentObject.GetComponent("UIListItemContainer");
		
		if (itemData == null) return;
		ItemSet(itemData);
	}
	
	public virtual void ItemSet(PartnerModel.HelpablePartner partner)
	{
		itemData = partner;
		
		string id               = partner.id;
		string name             = partner.name;
		string image            = partner.image;
		int level               = partner.level;
		int credit              = partner.credit;
		int remaining_cheer_count = partner.remaining_cheer_count;
		int[] opened_areas      = partner.opened_areas;
		bool is_available       = partner.is_available;
		
		partnerText = item.transform.Find("PartnerText").GetComponent<SpriteText>();
		imageBox = item.transform.Find("ImageBox");
		usedBack = item.transform.Find("UsedBack");
		selectButton = item.transform.Find("SelectButton");
		notSelectLabel = item.transform.Find("NotSelectLabel").GetComponent<SpriteText>();
		onlineLabel
			= item.transform.Find( "Online" );
		
		
		partnerText.Text = name;


		//		Set profile icon
		foreach ( Transform child in imageBox.transform )
		{
			Destroy(child.gameObject); // Remove old icon
		}

		// An image string longer than one character is treated as a URL and downloaded by a
		// coroutine. Otherwise it names a built-in sprite, so "3" loads "Images/Status/3".
		if ( image.Length > 1 )
		{
 			StartCoroutine(	ProfileIconLoad( image, imageBox.transform) ) ;						
		}
		else 
		{
			GameObject partnerImage = null;
	        partnerImage = GameObjectUtil.InstantiateSpriteFromPath("Images/Status/" + image, new Vector3(0,0,0),imageBox.transform, "GUI");				
	
		}





		// The available state puts the select button at z -1 and the used backing and
		// not-selectable label at z 1. The unavailable state moves the button to 1, the backing to
		// -2 and the label to -1.
		if (is_available)
		{
			ChangeZ(selectButton, -1);
			ChangeZ(usedBack, 1);
			ChangeZ( notSelectLabel.transform, 1 );
		}
		else
		{
			ChangeZ(selectButton, 1);
			ChangeZ(usedBack, -2);
			ChangeZ( notSelectLabel.transform, -1 );
		}

		// The online label sits at z -4.1 when MapGlobalController reports the partner online, and
		// at 1 otherwise.
		if( MapGlobalController.CheckOnline( id ) )
		{
			ChangeZ( onlineLabel, -4.1f );
		}
		else
		{
			ChangeZ( onlineLabel, 1 );
		}
	}

    /// <summary>
    /// Waits for the download to finish, then decodes the bytes into a texture. LoadImage replaces
    /// the texture's 50x50 starting size with the image's own size. The sprite is named
    /// "iconService" and scaled to 1.3.
    /// </summary>
    public virtual IEnumerator ProfileIconLoad(string url, Transform target)
	{
		WWW www = new WWW(url);

		yield return www;
		
		Texture2D tex = null;
		
        tex = new Texture2D(50, 50);
		
        // Load the image.
        tex.LoadImage(www.bytes);
        www.Dispose();

        GameObject go = GameObjectUtil.InstantiateSpriteFromTexture (tex, new Vector3 (0, 0, 0), target.transform, "GUI");

		go.name = "iconService";
		go.transform.localScale = new Vector3 (1.3f,1.3f,1.3f);

   	}


	public virtual void SelectButtonTap()
	{
		SoundManager.SE("select");

		// The stored HelpablePartner is sent as a PartnerModel.Partner.
		PartnerModel.Partner partner = itemData;

		GameObject parentObject = transform.parent.gameObject;
		// The parent here is the list item container, so the toggle's current StateName goes to
		// listeners along with the partner.
		var uiStateToggleBtn = (UIStateToggleBtn)parentObject.transform.Find("SelectButton").GetComponent("UIStateToggleBtn");

		Hashtable requestHash = new Hashtable
		{
			{ "partner", partner }, 
			{ "stateName", uiStateToggleBtn.StateName }
		};

		EventDispatcher.dispatchEvent("GiftPartnerSelectedEvent", requestHash);
	}


	#region Z-Index helpers
	/// <summary>
	/// Changes only the local z and keeps x and y; this overload takes a float so it can use values
	/// such as -4.1.
	/// </summary>
	public virtual void ChangeZ(Transform target, float z)
	{
		target.transform.localPosition = new Vector3(
			target.transform.localPosition.x,
			target.transform.localPosition.y,
			z
		);
	}
	#endregion
}
