/*
 * Refreshes a countdown label once per second from Start onward. When SetShipping has supplied a
 * shipping, the label shows its remaining time through TimeUtil.SecondsToString; otherwise it
 * shows the stored lasttime. OnDestroy cancels the repeat.
 */
using UnityEngine;

public class ArriveTimeBalloon : MonoBehaviour
{
	public SpriteText timeLabel;
	public ShippingModel.Shipping shipping;
	public int lasttime;
	
	public virtual void Start()
	{
		InvokeRepeating("UpdateTimeLabel", 0, 1);
		lasttime = 10;
	}
	
	public virtual void UpdateTimeLabel()
	{
		if (shipping != null) lasttime = (int)shipping.GetLastTime();
		timeLabel.Text = TimeUtil.SecondsToString(lasttime);
	}
	
	public virtual void SetShipping(ShippingModel.Shipping shipping)
	{
		this.shipping = shipping;
	}
	
	public virtual void OnDestroy()
	{
		CancelInvoke();
	}
}
