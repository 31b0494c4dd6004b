/*
 * Shows one of four diagonal child objects to match a direction, mapped from a vector's quadrant
 * or an exact ±1 step. _currentObj and _currentDirection record the shown facing. Showing an
 * object clears its particle emitters. AirplaneDirectionComponent derives from this class and
 * reuses setActive.
 */
using UnityEngine;

[System.Serializable]
public partial class VehicleDirectionComponent : MonoBehaviour {

    //-- Fields --------------

    //-- Properties ----------

    //-- Methods -------------

    public virtual void Awake() {
        _currentObj = northEast;
        // ディレクションによるアクティブ解除
        setActive(northEast, false);
        setActive(northWest, false);
        setActive(southEast, false);
        setActive(southWest, false);
        // プレファブの初期位置の設定
        northEast.transform.localPosition = Vector3.zero;
        northWest.transform.localPosition = Vector3.zero;
        southEast.transform.localPosition = Vector3.zero;
        southWest.transform.localPosition = Vector3.zero;

    }

    //-- Accessor -------------

    // 方向を割り出す取得
    public virtual DirectionType getDirection(Vector3 from, Vector3 to) {
		Vector3 v = to - from;
		return getDirection(v);
	}

	public virtual DirectionType getDirection(Vector3 v) {
		// Each quadrant maps to the facing opposite the user version. For example, (2,3) gives
		// SOUTH_WEST and (-1,0) gives NORTH_EAST. y = 0 counts as negative and x = 0 as positive.
		if (v.x < 0 && v.y <= 0) {
			// 北東
			return DirectionType.NORTH_EAST;
		} else if (v.x < 0 && 0 < v.y) {
			// 北西
			return  DirectionType.NORTH_WEST;
		} else if (0 <= v.x && 0 < v.y) {
			// 南西
			return DirectionType.SOUTH_WEST;
		} else if (0 <= v.x && v.y <= 0) {
			// 南東
			return DirectionType.SOUTH_EAST;
		} else {
			// 直進
			return DirectionType.NORTH_WEST;
		}
	}

	
    /// <summary>
    /// Only exact ±1 diagonals match, e.g. (1,1) gives SOUTH_WEST. Anything else falls back to
    /// NORTH_WEST.
    /// </summary>
    public virtual DirectionType getDirection(Vector2 v) {

		// 北西
		if (v.y == -1 && v.x == 1) {
			return DirectionType.NORTH_WEST;
		}
		// 南西
		if (v.y == 1 && v.x == 1) {
			return DirectionType.SOUTH_WEST;
		}
		// 南東
		if (v.y == 1 && v.x == -1) {
			return DirectionType.SOUTH_EAST;
		}
		// 北東
		if (v.y == -1 && v.x == -1) {
			return DirectionType.NORTH_EAST;
		}
		// 直進
		return DirectionType.NORTH_WEST;
	}
    
    public virtual void setDirection(Vector2 v) {
        setDirection(getDirection(v));
    }

    // ディレクションのセット
    public virtual bool setDirection(DirectionType direction) {
	
		// A repeat returns true without touching visibility, so an object hidden elsewhere stays
		// hidden.
		if (_currentDirection != DirectionType.NONE && direction == _currentDirection) {
			return true;
		}
		// The direction is stored even when it is unsupported, so the airplane subclass's cardinal
		// directions are recorded here before it handles them.
		_currentDirection = direction;
	
		bool isWithinRange = true;
	
		switch (direction) {
		case DirectionType.NORTH_EAST:
			setActive(northEast);
			break;
		case DirectionType.NORTH_WEST:
			setActive(northWest);
			break;
		case DirectionType.SOUTH_EAST:
			setActive(southEast);
			break;
		case DirectionType.SOUTH_WEST:
			setActive(southWest);
			break;
		default:
			isWithinRange = false;
			break;
		}
		
		return isWithinRange;
	}
	
	protected virtual void setActive(GameObject go) {
		// 現在のディレクションを非表示に
		setActive(_currentObj, false);
		
		// goを表示に
		setActive(go, true);
		
		// _currentの設定　＝　go
        _currentObj = go;
	}
	
	protected virtual void setActive(GameObject go, bool b) {
		// オブジェクトのactiveを受け取った真偽値でセット
		go.SetActiveRecursively (b);
		
		// trueであれば
		if (b) {
			// パーティクルを初期化
			ParticleEmitter[] emitters = go.GetComponentsInChildren<ParticleEmitter>(true);
			for(int i = 0; i < emitters.Length; ++i) {
				emitters[i].ClearParticles ();
			}
		}
	}

    
}
