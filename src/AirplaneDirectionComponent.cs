/*
 * Extends the four-facing vehicle switching to eight facings. It adds cardinal objects (north,
 * south, east, west), which Awake hides and recenters after the base setup. An input vector is
 * classified by angle into one of eight facings. setDirection lets the base class handle the
 * diagonal facings first.
 */
using UnityEngine;

[System.Serializable]
public partial class AirplaneDirectionComponent : VehicleDirectionComponent{

    public override void Awake() {
        base.Awake ();
        
        // ディレクションによるアクティブ解除
        setActive(north, false);
        setActive(south, false);
        setActive(east, false);
        setActive(west, false);
        
        // プレファブの初期位置の設定
        north.transform.localPosition = Vector3.zero;
        south.transform.localPosition = Vector3.zero;
        east.transform.localPosition = Vector3.zero;
        west.transform.localPosition = Vector3.zero;
    }
    
    
    public override DirectionType getDirection(Vector2 v) {

    	// y軸についてはモデルが逆に向いているので、反転させる
		v.y *= -1;
		
		// base_vectorと目標座標vとの角度を取得する
		float angle = Vector3.Angle (v, Vector2.right);

    	// 0-359度の角度に変換する
		if (v.y >= 0) {
			// Vector3.Angle only returns 0 to 180, so vectors whose flipped y is non-negative are
			// mirrored into 180 to 360. For example, (0,-1) flips to (0,1), measures 90, becomes
			// 270 and yields WEST. (1,0) becomes 360, which the EAST branch catches.
			angle = 360 - angle;
		}
	
		// 0-359度の角度から方角を返す
		// それぞれ45度ずれている
		if (22.5 <= angle && angle < 67.5) {
			//北East
			return DirectionType.NORTH_EAST;
		} else if (67.5 <= angle && angle < 112.5) {
			// 北west
			return DirectionType.NORTH_WEST;
		} else if (112.5 <= angle && angle < 157.5) {
			// 南East
			return DirectionType.SOUTH_EAST;
		} else if (157.5 <= angle && angle < 202.5) {
			// 南west
			return DirectionType.SOUTH_WEST;
		} else if (202.5 <= angle && angle < 247.5) {
			// 南
			return DirectionType.SOUTH;
		} else if (247.5 <= angle && angle < 292.5) {
			// 西
			return DirectionType.WEST;
		} else if (292.5 <= angle && angle < 337.5) {
			// 北
			return DirectionType.NORTH;
		} else if (337.5 <= angle || angle < 22.5) {
			// 東
			return DirectionType.EAST;
		} else {
			//マッチングしない
			Debug.LogError("No muching type.");
			return DirectionType.DEFAULT;
		}
    }
    
    // 変換
    public override DirectionType getDirection(Vector3 v) 
    {
        // z is dropped so the angle is measured in the x-y plane. The base getDirection(from, to)
        // also reaches this override through virtual dispatch.
        return getDirection(new Vector2(v.x, v.y));
    }
    
    // ディレクションのセット
    public override bool setDirection(DirectionType direction) {
        bool isWithinParentRange = base.setDirection(direction);
        // The base call has already stored direction as current. It returns true for a diagonal or
        // a repeat, so only other values reach the cardinal switch.
        if(isWithinParentRange) return true;

		bool isWithinRange = true;
	
		switch (direction) {
		case DirectionType.NORTH:
			setActive(north);
			break;
		case DirectionType.SOUTH:
			setActive(south);
			break;
		case DirectionType.EAST:
			setActive(east);
			break;
		case DirectionType.WEST:
			setActive(west);
			break;
		default:
			isWithinRange = false;
			break;
		}
		
		return isWithinRange;
	}

}
