/*
 * Shows one partner on a card. ItemSet treats the parent transform as the card, finds its image
 * box and labels by name, clears old icons, and fills in the name, level and credit. OnEnable
 * repeats ItemSet with the stored partner. Remote images arrive later through the ProfileIconLoad
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UserItemController : MonoBehaviour
{
	private Transform partnerCard;
	private Transform imageBox;
	private SpriteText nameText;
	private SpriteText levelText;
	private SpriteText trustText;
	
	private PartnerModel.Partner itemData = null;
	
	public virtual void OnEnable()
	{
		if (itemData == null) return;
		ItemSet(itemData);
	}
	
	public virtual void ItemSet(PartnerModel.Partner partner)
	{
		itemData = partner;
		
		var id = partner.id;
		var name = partner.name;
		var image = partner.image;
		var level = partner.level;
		var credit = partner.credit;
		var remaining_cheer_count = partner.remaining_cheer_count;
		var opened_areas = partner.opened_areas;
		
		//汎用カードの取得
		partnerCard = transform.parent.transform;
		imageBox = partnerCard.transform.Find("ImageBox");
		nameText = partnerCard.transform.Find("NameText").GetComponent<SpriteText>();
		levelText = partnerCard.transform.Find("LevelText").GetComponent<SpriteText>();
		trustText = partnerCard.transform.Find("TrustText").GetComponent<SpriteText>();
		
		//フォームアイコンを削除
		foreach(Transform child in imageBox.transform) {
			GameObject.Destroy(child.gameObject);
		}
		
		//画像がURLかローカルファイル名かで処理を分ける
		if (image.Length > 1) {
			StartCoroutine(ProfileIconLoad(image, imageBox.transform));
		}else{
			GameObject imageObject = GameObjectUtil.InstantiateSpriteFromPath("Images/Status/" + image, new Vector3(0,0,0), imageBox.transform, "GUI");
			imageObject.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
		} 
		
		//名前
		nameText.Text = name;
		
		//現在レベル
		levelText.Text = FormatterUtil.comma(level);
		
		//信用
		trustText.Text = FormatterUtil.comma(credit);
	}
	
	//Phathを読み込んでイメージオブジェクト作成
	//外部で使うかもなのでimage.transformを汎用的に
	public IEnumerator ProfileIconLoad(string url, Transform target)
	{
		var www = new WWW(url);
		// Yielding the WWW suspends the coroutine until the download finishes. LoadImage then
		// resizes the 50x50 placeholder texture to the decoded image, which is placed at z -3 as
		// "iconService".
		yield return www;
		
		//Sprite Sourceの作成
		Texture2D tex = null;
		tex = new Texture2D(50, 50); //仮
		tex.LoadImage(www.bytes);
		
		//Spriteの作成
		var go = GameObjectUtil.InstantiateSpriteFromTexture(tex, new Vector3(0,0,-3), target.transform, "GUI"); 
		go.name = "iconService";
	}
	
	public virtual void SelectButtonTap()
	{
		SoundManager.SE("select");
	}
	
}
