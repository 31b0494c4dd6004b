/*
 * Fills a partner quest detail panel. SetQuest stores the quest and writes its number, title,
 * partner counts, coin and exp rewards, one decoration icon per reward, and the cash price. Format
 * later clears the same reward slots, so SetQuest must run first. The finish handler dispatches an
 * event carrying the stored quest.
 */
using UnityEngine;

public class MapPartnerDetailController : MonoBehaviour
{
	public SpriteText questNoText;
	public SpriteText questText;
	
	public PackedSprite partnerQuestPic;
	public SpriteText partnerNoText;
	public SpriteText totalPartnerNoText;
	public SpriteText coinText;
	public SpriteText expText;
	public Transform[] itemGets;
	public SpriteText cashText;
	
	private QuestModel.Quest quest;
	
	private int partnerNo;
	private int totalPartnerNo;
	private int restPartnerNo;
	
	
	public virtual void Format()
	{
		var itemCount = 0;
		//画像を非表示用に取得
		
		if (quest.reward_decorations != null){
			// Clears one slot per reward, in order, matching the slots that SetQuest filled.
			foreach (int itemGet in quest.reward_decorations){
				ItemFormat(itemGets[itemCount]);
				itemCount++;
			}
		}
		
	}
	
	public virtual void SetQuest(QuestModel.Quest quest)
	{
		
		this.quest = quest;
		
		//依頼のID
		questNoText.Text = "No." + FormatterUtil.comma(quest.id);
		
		//タイトル
		if (string.IsNullOrEmpty(quest.name) == false) questText.Text = quest.name;
		
		//依頼中のパートナー数
		partnerNo = quest.PartnerCurrentNum();
		
		//総パートナー数
		totalPartnerNo = quest.PartnerToralNum();
		
		restPartnerNo = totalPartnerNo - partnerNo;
				
		
		//パートナー数
		partnerNoText.Text = FormatterUtil.comma(partnerNo);
		totalPartnerNoText.Text = FormatterUtil.comma(totalPartnerNo);
		
		//パートナー数でアニメーション
		var partnerAnimNumber = 0;
		
		// Picks the animation index from the total: 10 or more gives 2, 6 to 9 gives 1, and
		// anything lower stays 0. For example, 7 partners play index 1.
		if (totalPartnerNo >= 10){
			partnerAnimNumber = 2;
		} else if (totalPartnerNo >= 6){
			partnerAnimNumber = 1;
		} else if (totalPartnerNo >= 3){
			partnerAnimNumber = 0;
		}
		
		partnerQuestPic.PlayAnim(0, partnerAnimNumber);
		coinText.Text = "+" + FormatterUtil.comma(quest.reward_coin);
		expText.Text = "+" + FormatterUtil.comma(quest.reward_exp);
		
		var itemCount = 0;
		Debug.Log(quest.reward_decorations);
		if (quest.reward_decorations != null){
			Debug.Log(quest.reward_decorations.Length);
			// Reward i fills itemGets[i], so itemGets needs at least as many slots as there are
			// reward decorations.
			foreach (int itemGet in quest.reward_decorations){
				Debug.Log(itemGet);
				SetItem(itemGets[itemCount], itemGet);
				itemCount++;
			}
		}
		
		//支払いキャッシュ
		var require = quest.cargoes_task[0].rest;
		var price = GameModels.master.bouquet_price * require;
		
		cashText.Text = FormatterUtil.comma(price);
	}
	
	public virtual void SetItem(Transform itemGet, int id)
	{
		var idText = id.ToString();
		//フォームアイコンを削除
		foreach(Transform child in itemGet.transform) {
			// Existing icons are destroyed before the decoration sprite Images/Decorations/<id> is
			// added at half scale.
			GameObject.Destroy(child.gameObject);
		}
		
		var logo = GameObjectUtil.InstantiateSpriteFromPath("Images/Decorations/" + idText, new Vector3(0,0,0), itemGet, "GUI");
		logo.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
	}
	
	public virtual void ItemFormat(Transform itemGet)
	{
		//フォームアイコンを削除
		foreach(Transform child in itemGet.transform) {
			GameObject.Destroy(child.gameObject);
		}
	}
	
	public virtual void HelpTicketButtonTap()
	{
		EventDispatcher.dispatchEvent<bool>("HelpTicketSelectedEvent", true);
	}
	
	public virtual void FinishButtonTap()
	{
		EventDispatcher.dispatchEvent<QuestModel.Quest>("PartnerQuestFinishSelectedEvent", quest);
	}
}
