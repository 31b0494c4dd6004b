/*
 * Instantiates the map's icon, balloon, badge and button prefabs and assembles small hierarchies
 * from them. The composite builders call simpler ones and then attach a count badge holding a
 * SpriteText number: getIconWithNum wraps getIcon, and MakeQuestIconWithNum wraps the QuestType
 * overload of MakeQuestSummaryBalloon. Each method returns its new root and stores no reference to
 * what it creates.
 */
using UnityEngine;

[System.Serializable]
public partial class MapObjIconFactory : MonoBehaviour{

    static MapObjIconFactory() {
        // Icon roots from getIcon and balloons from the QuestType overload of
        // MakeQuestSummaryBalloon get this name.
        ICON_NAME = "map_icon";
    }

    //-- Methods -------------

    // アイコンの作成
    public virtual GameObject getIcon(IconType type) {
	    // 基準位置
	    Vector3 pos = new Vector3(0, 0, (-1));
	    
	    // 回転量
	    Quaternion rot = Quaternion.identity;
	    
	    // 生成したオブジェクトを一時的に格納
	    Transform childTransform = null;
	    
	    // 生成する
	    Transform parentTransform = ((GameObject)Object.Instantiate (icon_ballon_prefab, Vector3.zero, rot)).transform;
	    // The balloon root is at the world origin and the glyph is created at (0,0,-1). Because
	    // reparenting keeps world position, the glyph keeps that offset inside the balloon. type
	    // must be one of the six cases below, since the parenting step needs a child.
	    switch (type) {
	    case IconType.ARRIVED:
		    childTransform = ((GameObject)Object.Instantiate (map_ariived_icon_prefab, pos, rot)).transform;
		    break;
	    case IconType.CARRING:
		    childTransform = ((GameObject)Object.Instantiate (map_carring_icon_prefab, pos, rot)).transform;
		    break;
	    case IconType.PARKING:
		    childTransform = ((GameObject)Object.Instantiate (map_parking_icon_prefab, pos, rot)).transform;
		    break;
	    case IconType.SHORTCUT:
		    childTransform = ((GameObject)Object.Instantiate (map_shortcut_icon_prefab, pos, rot)).transform;
		    break;
	    case IconType.RELAY_CARRYING:
		    childTransform = ((GameObject)Object.Instantiate (map_relay_icon_prefab, pos, rot)).transform;
		    break;
	    case IconType.CHEER:
		    childTransform = ((GameObject)Object.Instantiate (map_cheer_icon_prefab, pos, rot)).transform;
		    break;
	    }
	    
	    // 親子関係をセット
	    childTransform.parent = parentTransform;
	    
	    // 名前と返す
	    parentTransform.name = ICON_NAME;
	    return parentTransform.gameObject;
    }

    /// <summary>
    /// Builds the getIcon result and adds a badge created at world (6,6,-1.5). Since the icon root
    /// is at the origin, this is also the badge's offset from the icon.
    /// </summary>
    public virtual GameObject getIconWithNum(IconType type, int number) {
	    // 基準位置
	    Vector3 pos = new Vector3(6, 6, -1.5f);
	    
	    // アイコンを作る
    	GameObject icon = getIcon (type);
	    
	    // オブジェクトを配置
	    Transform parentTransform = ((GameObject)Object.Instantiate (map_parking_count_icon_prefab, pos, Quaternion.identity)).transform;
	    GameObject numObj = ((GameObject)Object.Instantiate (map_count_number_prefab));
        SpriteText numText = numObj.GetComponent<SpriteText>();
       
	    // The number is parented first and then placed at local (0,0,-2), so its offset is
	    // measured from the badge rather than from where the prefab spawned.
	    numObj.transform.parent = parentTransform;
	    parentTransform.parent = icon.transform;
	    numObj.transform.localPosition = new Vector3(0, 0, -2);
        // Concatenating with an empty string gives the decimal text, e.g. 12 becomes "12".
        numText.Text =  string.Empty+ number ;
    	
        
        return icon;
    }

    public virtual GameObject MakeArriveTimeBalloon(ShippingModel.Shipping shipping, Vector3 position) {
	    ArriveTimeBalloon clone = ((GameObject)Object.Instantiate (arriveTimeBalloon, position, Quaternion.identity)).GetComponent<ArriveTimeBalloon>();
	    clone.SetShipping(shipping);
	    return clone.gameObject;	
    }
    
    public virtual GameObject MakeBalloon(Vector3 position) {
        return  (GameObject)Object.Instantiate (userImageBalloon, position, Quaternion.identity);
    }       

    public virtual GameObject MakeQuestSummaryBalloon(QuestType questType, Vector3 position){

	    GameObject clone = null;
	    // The rename below needs clone to be set, so questType must be one of these eight cases.
	    switch (questType) {
	    case QuestType.NORMAL_QUEST:
		    clone = ((GameObject)Object.Instantiate (normalQuestBalloonPrefab, position, Quaternion.identity));
		    break;
	    case QuestType.NORMAL_SHIPPING:
		    clone = ((GameObject)Object.Instantiate (normalShippingBalloonPrefab, position, Quaternion.identity));
		    break;
	    case QuestType.EXPANTION_QUEST:
		    clone = ((GameObject)Object.Instantiate (expantionQuestBalloonPrefab, position, Quaternion.identity));
		    break;
	    case QuestType.EXPANTION_SHIPPING:
		    clone = ((GameObject)Object.Instantiate (expantionShippingBalloonPrefab, position, Quaternion.identity));
		    break;
	    case QuestType.PARTNER_QUEST:
		    clone = ((GameObject)Object.Instantiate (partnerQuestBalloonPrefab, position, Quaternion.identity));
		    break;
	    case QuestType.PARTNER_SHIPPING:
		    clone = ((GameObject)Object.Instantiate (partnerShippingBalloonPrefab, position, Quaternion.identity));
		    break;
	    case QuestType.FINISHED:
		    clone = ((GameObject)Object.Instantiate (finishedQuestBalloonPrefab, position, Quaternion.identity));
		    break;
        case QuestType.COMPLETE:
            clone = ((GameObject)Object.Instantiate(completeQuestBalloonPrefab, position, Quaternion.identity));
            break;
	    }
	    clone.name = ICON_NAME;
	    return clone;	

    }

    /// <summary>
    /// The badge is spawned at position + (6,40,-12), and reparenting keeps that world offset from
    /// the balloon. For example, position (100,50,0) puts the badge at (106,90,-12).
    /// </summary>
    public virtual GameObject MakeQuestIconWithNum(QuestType questType, Vector3 position, int number) {
	    // 基準位置
	    Vector3 pos = new Vector3(6, 40, -12);
	    
	    // 吹き出しを作る
    	GameObject balloon = MakeQuestSummaryBalloon (questType, position);
	    
	    // オブジェクトを配置
	    Transform parentTransform = ((GameObject)Object.Instantiate (map_parking_count_icon_prefab, position + pos, Quaternion.identity)).transform;
	    
        // 吹き出しに数字を表示(SpriteText)
	    GameObject numObj = ((GameObject)Object.Instantiate (map_count_number_prefab));
        SpriteText numText = numObj.GetComponent<SpriteText>();
        
	    // numText.transform is numObj's transform. As in getIconWithNum, the local z of -2 is set
	    // after parenting so that it is relative to the badge.
	    numText.transform.parent = parentTransform;
	    parentTransform.parent = balloon.transform;
        numText.transform.localPosition = new Vector3(0, 0, -2);
        numText.Text =  string.Empty+ number ;

        return balloon;
    }

    /// <summary>
    /// Unlike the QuestType overload, this covers only NORMAL, EXPANSION and PARTNER. It returns
    /// null for any other value and leaves the clone's name unchanged.
    /// </summary>
    public virtual GameObject MakeQuestSummaryBalloon(QuestModel.QuestType questType, Vector3 position) {
	    GameObject clone = null;
	    if (questType == QuestModel.QuestType.NORMAL) {
		    clone = ((GameObject)Object.Instantiate (normalQuestBalloonPrefab, position, Quaternion.identity));
	    }else if(questType == QuestModel.QuestType.EXPANSION) {
		    clone = ((GameObject)Object.Instantiate (expantionQuestBalloonPrefab, position, Quaternion.identity));
	    }else if(questType == QuestModel.QuestType.PARTNER) {
		    clone = ((GameObject)Object.Instantiate (partnerQuestBalloonPrefab, position, Quaternion.identity));
	    }
	    return clone;	
    }

    public virtual GameObject MakeQuestSelectedBalloon(int reward_coin, Vector3 position)
    {
        MapQuestSelectedPanel panel = ((GameObject)Object.Instantiate(questSelectedPanel, position, Quaternion.identity)).GetComponent <MapQuestSelectedPanel>();
        // Shows the coin amount as decimal text, e.g. 300 becomes "300".
        panel.SetLabel(reward_coin + string.Empty);
        return panel.gameObject;
    }

    /// <summary>
    /// The component, not its GameObject, is returned after it is given master_id.
    /// </summary>
    public virtual MapQuestHubCargoBalloon MakeCargoBalloon(int master_id, Vector3 position) {
	    
	    MapQuestHubCargoBalloon balloonInstance = ((GameObject)Object.Instantiate(cargoBalloon, position, Quaternion.identity)).GetComponent<MapQuestHubCargoBalloon>();

	    balloonInstance.SetCargo (master_id);
	    return balloonInstance;	
    }

    public virtual MapQuestHubDecoBalloon MakeDocoBalloon(int master_id, Vector3 position) {
	    MapQuestHubDecoBalloon balloonInstance = ((GameObject)Object.Instantiate(decoBalloon, position, Quaternion.identity)).GetComponent<MapQuestHubDecoBalloon>();
	    balloonInstance.SetDeco (master_id);
	    return balloonInstance;	
    }

    /// <summary>
    /// Follows the same pattern as MakeCargoBalloon and logs the prefab reference before
    /// instantiating.
    /// </summary>
    public virtual MapQuestHubBonusBalloon MakeBonusBalloon(int bonus ,Vector3 position) {

	    MapQuestHubBonusBalloon balloonInstance = null;
        Debug.Log("bonusBalloon:" + bonusBalloon);
        balloonInstance = ((GameObject)Object.Instantiate(bonusBalloon, position, Quaternion.identity)).GetComponent<MapQuestHubBonusBalloon>();
	    balloonInstance.SetBonus (bonus);
	    return balloonInstance;	
    }

    public virtual GameObject addRewardPanel(int bonus, GameObject panel) 
    {
	    // 表示位置を親からの相対座標に合わせ、
	    // 吹き出しより少し手前に表示する
	    QuestRewardPanel balloonInstance = ((GameObject)Object.Instantiate (rewardPanelPrefab, panel.transform.position, Quaternion.identity)).GetComponent<QuestRewardPanel>();
        balloonInstance.transform.parent = panel.transform;
	    // The instance is spawned at the panel's world position, so its local position is zero
	    // once parented. Subtracting 10 puts it at local z -10.
	    balloonInstance.transform.localPosition -= new Vector3(0.0f, 0.0f, 10f);
	
	    // 外側に表示される報酬パネルの数値をセット
	    balloonInstance.SetNumber((uint)bonus);	
	    
	    // In the default unchecked context the uint cast wraps negatives, e.g. -1 becomes
	    // 4294967295. The caller's panel is returned, not the new reward panel.
	    return panel;
    }	


    public virtual GameObject MakeMoveAreaButton(DirectionType direction) {
        PackedSprite clone = ((GameObject)Object.Instantiate (moveAreaBtnPrefab, Vector3.zero, Quaternion.identity)).GetComponent<PackedSprite>();
  
        // NORTH_EAST uses the prefab unchanged. The west cases mirror it with x scale -1, and the
        // south cases play animation 1, so SOUTH_WEST gets both. Any other direction is left like
        // NORTH_EAST.
        switch (direction) {
            case DirectionType.NORTH_EAST:
                // 直置きでOK
                break;
  
            case DirectionType.NORTH_WEST:
                clone.transform.localScale = new Vector3(-1f, clone.transform.localScale.y, clone.transform.localScale.z);
                break;
  
            case DirectionType.SOUTH_EAST:
                clone.PlayAnim(1);
                break;      
  
            case DirectionType.SOUTH_WEST:
                clone.PlayAnim(1);
                clone.transform.localScale = new Vector3(-1f, clone.transform.localScale.y, clone.transform.localScale.z);
                break;
        }
  
        return clone.gameObject;
    }
  

    public virtual GameObject MakeLockAreaButton(DirectionType direction) {
        GameObject clone = Object.Instantiate (lockAreaBtnPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        // Find searches direct children by name, so the diagonal cases below need a child named
        // lock.
        Transform lockIconTransform = clone.transform.Find("lock");
  
        // These set world rotation with a -45 tilt on x. NORTH_EAST and SOUTH_WEST use z -40,
        // while NORTH_WEST and SOUTH_EAST use 40. Other directions keep the prefab's rotation.
        switch (direction) {
            case DirectionType.NORTH_EAST:
                lockIconTransform.eulerAngles = new Vector3(-45, 0, -40);
                break;
  
            case DirectionType.NORTH_WEST:
                lockIconTransform.eulerAngles = new Vector3(-45, 0, 40);
                break;
  
            case DirectionType.SOUTH_EAST:
                lockIconTransform.eulerAngles = new Vector3(-45, 0, 40);
                break;      
  
            case DirectionType.SOUTH_WEST:
                lockIconTransform.eulerAngles = new Vector3(-45, 0, -40);
                break;
        }
  
        return clone;
    }

}
