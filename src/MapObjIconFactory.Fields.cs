using UnityEngine;

/// <summary>
/// The fields and nested enums of MapObjIconFactory: the prefabs are set in the inspector, and
/// ICON_NAME is set by the static constructor in MapObjIconFactory.cs.
/// </summary>
public partial class MapObjIconFactory
{
	//-- Types ---------------

	public enum IconType
	{
		ARRIVED,
		CARRING,
		PARKING,
		SHORTCUT,
		RELAY_CARRYING,
		CHEER
	}

	/// <summary>
	/// The balloon kinds of MakeQuestSummaryBalloon. The second set (NORMAL … PARTNER_ACTIVE,
	/// used by MapQuestSelectController) names the same balloons: a quest uses its quest balloon,
	/// and a quest with an active-quest entry its shipping balloon.
	/// </summary>
	public enum QuestType
	{
		NORMAL_QUEST,
		NORMAL_SHIPPING,
		EXPANTION_QUEST,
		EXPANTION_SHIPPING,
		PARTNER_QUEST,
		PARTNER_SHIPPING,
		FINISHED,
		COMPLETE,

		NORMAL = NORMAL_QUEST,
		NORMAL_ACTIVE = NORMAL_SHIPPING,
		EXPANSION = EXPANTION_QUEST,
		EXPANSION_ACTIVE = EXPANTION_SHIPPING,
		PARTNER = PARTNER_QUEST,
		PARTNER_ACTIVE = PARTNER_SHIPPING
	}

	/// <summary>
	/// Side of an area arrow (MakeMoveAreaButton, MakeLockAreaButton).
	/// </summary>
	public enum DirectionType
	{
		NORTH_EAST,
		NORTH_WEST,
		SOUTH_EAST,
		SOUTH_WEST
	}

	//-- Fields --------------

	public static string ICON_NAME;

	// アイコン
	public GameObject icon_ballon_prefab;
	public GameObject map_ariived_icon_prefab;
	public GameObject map_carring_icon_prefab;
	public GameObject map_parking_icon_prefab;
	public GameObject map_shortcut_icon_prefab;
	public GameObject map_relay_icon_prefab;
	public GameObject map_cheer_icon_prefab;
	public GameObject map_parking_count_icon_prefab;
	public GameObject map_count_number_prefab;

	// 吹き出し
	public GameObject arriveTimeBalloon;
	public GameObject userImageBalloon;
	public GameObject normalQuestBalloonPrefab;
	public GameObject normalShippingBalloonPrefab;
	public GameObject expantionQuestBalloonPrefab;
	public GameObject expantionShippingBalloonPrefab;
	public GameObject partnerQuestBalloonPrefab;
	public GameObject partnerShippingBalloonPrefab;
	public GameObject finishedQuestBalloonPrefab;
	public GameObject completeQuestBalloonPrefab;
	public GameObject questSelectedPanel;
	public GameObject cargoBalloon;
	public GameObject decoBalloon;
	public GameObject bonusBalloon;
	public GameObject rewardPanelPrefab;

	// エリア移動ボタン
	public GameObject moveAreaBtnPrefab;
	public GameObject lockAreaBtnPrefab;
}
