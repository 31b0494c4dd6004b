/*
 * Shows one of four diagonal child objects of a map user to match a direction. The direction comes
 * from a vector's quadrant or from an exact ±1 step. _currentObj and _currentDirection record what
 * is shown, and setDirection swaps visibility through setActive. Showing an object also plays its
 * "move" animation and hands its sprite to a MapUserComponent.
 */
using UnityEngine;

[System.Serializable]
public partial class UserDirectionComponent : MonoBehaviour {

    //-- Fields --------------

    //-- Properties ----------

    //-- Methods -------------

    public virtual void Awake() 
    {
        // Seeding _currentObj gives the first setActive(go) an object to hide.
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
    public virtual GameObject getCurObject()
    {
        return _currentObj;
    }
    
    // 方向を割り出す取得
    public virtual DirectionType getDirection(Vector3 from, Vector3 to) 
    {
        Vector3 v = to - from;
        return getDirection(v);
    }
    
    public virtual DirectionType getDirection(Vector3 v) 
    {
        // Quadrants are chosen by sign, with y = 0 counted as negative and x = 0 as positive. For
        // example, (2,3) gives NORTH_EAST and (-1,0) gives SOUTH_WEST. The else is reached only
        // when every comparison fails, as with NaN.
        if (v.x < 0 && v.y <= 0) {
            // 南西
            return DirectionType.SOUTH_WEST;
        
     } else if (v.x < 0 && 0 < v.y) {
            // 南東
            return  DirectionType.SOUTH_EAST;
        
     } else if (0 <= v.x && 0 < v.y) {
            // 北東
            return DirectionType.NORTH_EAST;
        
     } else if (0 <= v.x && v.y <= 0) {
            // 北西
            return DirectionType.NORTH_WEST;
        
     } else {
            // 直進
            return DirectionType.NORTH_EAST;
        }
    }

    
    /// <summary>
    /// Only exact unit diagonals match, and the mapping differs from the Vector3 overload: (1,-1)
    /// gives SOUTH_WEST here but NORTH_WEST there. Any other vector, such as (1,0), falls back to
    /// NORTH_EAST.
    /// </summary>
    public virtual DirectionType getDirection(Vector2 v) 
    {
        // 南西
        if(v.y == -1 && v.x == 1) 
        {
            return DirectionType.SOUTH_WEST;
        }
        // 北東
        if(v.y == 1 && v.x == 1) {
            return DirectionType.NORTH_EAST;
        }
        // 北西
        if(v.y == 1 && v.x == -1) 
        {
            return DirectionType.NORTH_WEST;
        }
        // 南東
        if(v.y == -1 && v.x == -1) 
        {
            return DirectionType.SOUTH_EAST;
        }
        // 直進
        return DirectionType.NORTH_EAST;
    }
    
    public virtual void setDirection(Vector2 v) 
    {
        setDirection(getDirection(v));
    }


    // ディレクションのセット
    public virtual bool setDirection(DirectionType direction) 
    {
        // 現在の方向と同じであれば、非表示時のみ再表示して true
        if(_currentDirection != DirectionType.NONE && direction == _currentDirection) 
        {
            // A repeat only re-shows the current object if it was hidden.
            if( ! _currentObj.active) setActive(_currentObj);

                return true;
        }

        // 現在の方向をセット
        _currentDirection = direction;

        // The direction was stored first, so an unsupported value becomes current while the shown
        // object stays the same, and false is returned.
        bool isWithinRange = true;

        switch (direction) {

                // 北東
        case DirectionType.NORTH_EAST:
            setActive(northEast);
            break;
                // 北西
        case DirectionType.NORTH_WEST:
            setActive(northWest);
            break;
                // 南東
        case DirectionType.SOUTH_EAST:
            setActive(southEast);
            break;
                // 南西
        case DirectionType.SOUTH_WEST:
            setActive(southWest);
            break;
        default:
            // 間違い
            isWithinRange = false;
            break;
        }

        return isWithinRange;
    }
    
     /// <summary>
     /// Hiding before showing means that when go is already _currentObj, it ends up visible.
     /// </summary>
     protected virtual void setActive(GameObject go)
    {
        // 現在のディレクションを非表示に
        setActive(_currentObj, false);
        
        // goを表示に
        setActive(go, true);
        
        // _currentの設定　＝　go
        _currentObj = go;
    }
    
    /// <summary>
    /// Activation precedes the lookups because GetComponentsInChildren skips inactive objects by
    /// default. Each lookup needs at least one match. The first sprite under go is assigned to the
    /// anim field of the first MapUserComponent under this object's parent.
    /// </summary>
    protected virtual void setActive(GameObject go, bool b)
    {
        // オブジェクトのactiveを受け取った真偽値でセット
        go.SetActiveRecursively(b);

        // trueであれば
        if(b)
        {
            // 子オブジェクトのPackedSpriteを取得
            PackedSprite[] spriteComponents = go.GetComponentsInChildren<PackedSprite>();
            // その０番目で"move"アニメーションを再生
            spriteComponents[0].PlayAnim("move");

            // MapUserComponentを親から取得
            MapUserComponent[] parentComponents = transform.parent.GetComponentsInChildren<MapUserComponent>();
            parentComponents[0].anim = spriteComponents[0];
        }
    }
    
}
