/*
 * Shows a target quest: its number, its name, a character sprite and up to three cargo slots with
 * progress. Format clears the texts and cargo sprites, and it runs on both Awake and OnDestroy.
 * SetQuest fills the header and empties the cargo texts. SetCargoes or SetCargoesCompleted then
 * rebuild the slots through SetCargo, which plays an animation on a slot only when its text
 * changes.
 */
using System;

using Boo.Lang.Runtime;

using static QuestModel;

using UnityRuntimeServices = UnityScript.Lang.UnityRuntimeServices;

[Serializable]
public class TargetQuestController : UnityEngine.MonoBehaviour
{
    public SpriteText questNoText;
    public SpriteText questText;
    public PackedSprite mapQuestChara;
    
    public UnityEngine.Transform questCargo1;
    public UnityEngine.Transform questCargo2;
    public UnityEngine.Transform questCargo3;
	public SpriteText cargo1Text;
	public SpriteText cargo2Text;
	public SpriteText cargo3Text;
    public UnityEngine.GameObject questItemCheck;
    //==================================================
    // Custom Methods
    //==================================================
    public virtual void Awake()
	{
		Format();
    }
    public virtual void OnDestroy()
	{
		Format();
	}
	
	public virtual void Format()
	{
    	questNoText.Text = string.Empty;
    	questText.Text = string.Empty;
    	// The character sprite is optional; it is hidden here and shown again by SetQuest.
    	if(mapQuestChara) mapQuestChara.transform.gameObject.active = false;
		cargo1Text.Text = cargo2Text.Text = cargo3Text.Text = string.Empty;
		CargoFormat();
	}
	
	/// <summary>
	/// Destroy takes effect at the end of the frame, so each loop can walk the children it is
	/// removing.
	/// </summary>
	public virtual void CargoFormat()
	{
		// クエストカーゴ
		foreach(UnityEngine.Transform tran in questCargo1.transform) {
            UnityEngine.Object.Destroy(tran.gameObject);
        }
        foreach(UnityEngine.Transform tran in questCargo2.transform) {
            UnityEngine.Object.Destroy(tran.gameObject);
        }
        foreach(UnityEngine.Transform tran in questCargo3.transform) {
            UnityEngine.Object.Destroy(tran.gameObject);
        }
	}
	
	public virtual void SetQuest(Quest quest) 
	{
        questNoText.Text = "No." + FormatterUtil.comma(quest.id);
		// An empty name leaves the previous text in place.
		if(!string.IsNullOrEmpty(quest.name)) questText.Text = quest.name;
		if(mapQuestChara != null) {
            mapQuestChara.transform.gameObject.active = true;
            mapQuestChara.PlayAnim(quest.city_type.ToString());
        }
        // Clearing the texts here means the next SetCargo sees a change and animates each slot it
        // fills.
        cargo1Text.Text = cargo2Text.Text = cargo3Text.Text = string.Empty;
	}
	
	public virtual void SetCargoes(Quest quest, int[] cargoIDArr) 
	{
		CargoFormat();
		// Tasks after the third are read but not shown, since the switch has only three cases.
		int length = quest.cargoes_task.Count;
		for(int i=0; i<length; i++) {
		    int id = quest.cargoes_task[i].id;
		    int rest = quest.cargoes_task[i].rest;
		    bool finish_flag = quest.cargoes_task[i].finish_flag;
		    // The total comes from quest.cargoes keyed by cargo id, not from the task.
		    int total = quest.cargoes[id];
		    // Each entry in cargoIDArr equal to this task's id takes one from rest. For example,
		    // rest 3, total 5 and two matching entries give rest 1 and the text "4/5".
		    if(cargoIDArr != null) {
		        int cargoidlength = cargoIDArr.Length;
		        for(int j=0; j<cargoidlength; j++) {
		            if(id == cargoIDArr[j]) {
		                rest--;
		            }
		        }
		    }
		    switch(i) {
                case 0:
                    SetCargo(questCargo1, cargo1Text, id, rest, total, finish_flag);
                    break;
                case 1:
                    SetCargo(questCargo2, cargo2Text, id, rest, total, finish_flag);
                    break;
                case 2:
                    SetCargo(questCargo3, cargo3Text, id, rest, total, finish_flag);
                    break;
            }
		}
	}
	
	public virtual void SetCargoesCompleted(Quest quest) 
	{
		CargoFormat();
		int length = quest.cargoes_task.Count;
		for(int i=0; i<length; i++) {
		    int id = quest.cargoes_task[i].id;
		    int rest = quest.cargoes_task[i].rest;
		    int total = quest.cargoes[id];
		    switch(i) {
                case 0:
                    // Every slot is marked finished here, whatever the task's own finish_flag
                    // says.
                    SetCargo(questCargo1, cargo1Text, id, rest, total, true);
                    break;
                case 1:
                    SetCargo(questCargo2, cargo2Text, id, rest, total, true);
                    break;
                case 2:
                    SetCargo(questCargo3, cargo3Text, id, rest, total, true);
                    break;
            }
		}
	}
	
	public virtual void SetCargo(UnityEngine.Transform questCargo, SpriteText cargoText, int id, int rest, int total, bool finish_flag) 
	{
        UnityEngine.GameObject cargoObj = GameObjectUtil.InstantiateSpriteFromPath("Images/Cargoes/" + id.ToString(), new UnityEngine.Vector3(0,0,0), questCargo, "GUI");
        cargoObj.transform.localScale = new UnityEngine.Vector3(0.5f, 0.5f, 0.5f);
        
		string beforeText = cargoText.Text;
		string afterText = string.Empty;
        if(finish_flag) {
            // A finished slot gets a copy of questItemCheck placed at the slot and parented to it,
            // along with the text "Done".
            UnityEngine.GameObject itemCheck = UnityEngine.Object.Instantiate(questItemCheck, questCargo.transform.position, questCargo.transform.rotation) as UnityEngine.GameObject;
            itemCheck.transform.parent = questCargo.transform;
            afterText = "Done";
        }
        else {
            int current = total - rest;
            afterText = FormatterUtil.comma(current) + "/" + FormatterUtil.comma(total); 
        }
        
        cargoText.Text = afterText;
        // Repeating a call with the same values sets the same text, so no animation plays.
        if(beforeText != afterText) AnimeUtil.Play(questCargo.gameObject, "SetCargoAnime");
	}
	//
	public virtual void Main () {}
}
