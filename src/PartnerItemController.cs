/*
 * Fills one partner card from a partner record. ItemSet finds the card's child objects through
 * this object's parent, clears and reloads the portrait, writes name, level and trust, and sets
 * the online label's z position. It keeps the last record, so OnEnable can redraw the card when it
 * is reactivated. Selecting the card builds that partner's map and then switches from the office
 * to the partner map scene.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PartnerItemController : MonoBehaviour{
    Transform partnerCard;
    Transform imageBox;
    SpriteText nameText;
    SpriteText levelText;
	SpriteText trustText;
	Transform onlineLabel;
    PartnerModel.Partner itemData;

	public virtual void OnEnable(){
		// Until the first ItemSet call there is no record, so there is nothing to redraw.
		if(itemData == null) return;
		ItemSet(itemData);
	}

	public virtual void ItemSet(PartnerModel.Partner partner){
		itemData = partner;

		string id = partner.id;
		string name = partner.name;
		string image = partner.image;
		int level = partner.level;
		int credit = partner.credit;
		int cheer_count = partner.remaining_cheer_count;
		int[] opened_areas = partner.opened_areas;

		// Card children are looked up again on every call, relative to this object's parent, so
		// that parent must have ImageBox, NameText, LevelText, TrustText and Online children.
		partnerCard = transform.parent.transform;
		imageBox = partnerCard.transform.Find("ImageBox");
		nameText = partnerCard.transform.Find("NameText").GetComponent(typeof(SpriteText)) as SpriteText;
		levelText = partnerCard.transform.Find("LevelText").GetComponent(typeof(SpriteText)) as SpriteText;  
		trustText = partnerCard.transform.Find("TrustText").GetComponent(typeof(SpriteText)) as SpriteText;
		onlineLabel = partnerCard.transform.Find("Online");

		// Old portraits are destroyed first, so repeated ItemSet calls on a reused card do not
		// stack icons.
		foreach (Transform child in imageBox.transform) {
			Destroy(child.gameObject);
		}
		// An image string longer than one character is downloaded as a URL; any other value is
		// loaded as a sprite under Images/Status and scaled to 0.8.
		if(image.Length > 1){
			StartCoroutine(ProfileIconLoad(image, imageBox.transform));
		}else{
			GameObject iconService = GameObjectUtil.InstantiateSpriteFromPath("Images/Status/"+image, new Vector3(0, 0, 0), imageBox.transform, "GUI");
			iconService.transform.localScale = new Vector3(0.8F,0.8F,0.8F);
		}

		nameText.Text = name;
		levelText.Text = FormatterUtil.comma(level);
		trustText.Text = FormatterUtil.comma(credit);

		// Online status only changes the label's z position: -4.1 when online and 1 otherwise.
		if(MapGlobalController.CheckOnline(id)){
			ChangeZ(onlineLabel, -4.1F);
		}else{
			ChangeZ(onlineLabel, 1);
		}
	}

	public virtual IEnumerator ProfileIconLoad(string url, Transform target){
		WWW www = new WWW(url);
		yield return www;

		Texture2D tex = null;
		// The 50x50 size is only a starting size, because LoadImage resizes the texture to the
		// downloaded image.
		tex = new Texture2D(50,50);
		tex.LoadImage(www.bytes);
		www.Dispose();
		
		// The downloaded portrait is placed at z -3 under the image box.
		GameObject go = GameObjectUtil.InstantiateSpriteFromTexture(tex, new Vector3(0, 0, -3), target.transform, "GUI");
		go.name = "iconService";
	}

	public virtual void SelectButtonTap(){
		SoundManager.SE("select");
		PartnerModel.Partner data = itemData;
		GameModels.partner.MakePartnerMap(data, new CallableAction(delegate(){
			SceneController.OfficeToPartnerMap();
		}));
	}

	public virtual void ChangeZ(Transform target, float z){
		target.transform.localPosition = new Vector3(target.transform.localPosition.x, target.transform.localPosition.y, z);
	}

	public virtual void Main(){}
}
