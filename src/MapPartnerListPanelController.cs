/*
 * Turns panel taps into EventDispatcher events with a true payload. Awake moves the select-all
 * button to local z 100 unless Config.TEST_FEATURES is on.
 */
using UnityEngine;

public class MapPartnerListPanelController : MonoBehaviour
{
	public UIStateToggleBtn selectAllButton;
	
	public virtual void Awake()
	{
		if (selectAllButton != null && !Config.TEST_FEATURES) ChangeZ(selectAllButton.transform, 100);
	}
	
	public virtual void SendTicketButtonTap()
	{
		EventDispatcher.dispatchEvent<bool>("SendTicketEvent", true);
	}

	public virtual void InviteFriendsButtonTap()
	{
		SoundManager.SE("select");
		// ShieldEvent is dispatched before AddPartnerEvent, so listeners receive them in that
		// order.
		EventDispatcher.dispatchEvent<bool>("ShieldEvent", true);
		EventDispatcher.dispatchEvent<bool>("AddPartnerEvent", true);
	}
	
	public virtual void SelectAllButtonTap()
	{
		EventDispatcher.dispatchEvent<bool>("SelectAllEvent", true);
	}
	
	public virtual void ChangeZ(Transform target, float z)
	{
		target.transform.localPosition = new Vector3(target.transform.localPosition.x, target.transform.localPosition.y, z);
	}
}
