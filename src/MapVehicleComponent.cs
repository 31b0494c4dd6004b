/*
 * Moves a shipping's vehicle along the path of its current segment on the map. In MOVE mode, a
 * repeating UpdateMove every 0.5 s reads the shipping's elapsed time, turns it into progress along
 * the segment and interpolates a grid position. Cheer and Boost stop that poll and let Update ease
 * the shipping's elapsed time toward a later value every frame. Move then restores the schedule.
 * Whenever the segment type changes, the vehicle prefab is swapped, and the icon is raised or
 * lowered around air segments.
 */
using UnityEngine;
using System;

[Serializable]
public partial class MapVehicleComponent : MonoBehaviour
{
    /// <summary>
    /// NONE holds until Move first runs. MOVE follows the shipping's own clock. CHEER and BOOST are
    /// per-frame fast-forward tweens that end back in MOVE.
    /// </summary>
    [Serializable]
    public enum Mode
    {
        NONE,
        MOVE,
        CHEER,
        BOOST
    }

    // 各インスタンスの配送データ ※フロントでは単一segmentしか走らない
    public ShippingModel.Shipping shipping;

    // 施設情報
    [NonSerialized]
    public AreaDataModel areaData;

    /// <summary>
    /// Set through SetIcon and shifted by UpIcon and DownIcon, which do nothing while it is null.
    /// </summary>
    private GameObject _icon;

    public GameObject vehicleObj;
    /// <summary>
    /// The segment type last drawn; SetPosition compares it with the current segment to decide
    /// whether to swap the vehicle prefab.
    /// </summary>
    private ShippingModel.SegmentType _segmentType;
    public Mode mode = Mode.NONE;

    /// <summary>
    /// _currentElapsed and _targetElapsed are the start and end shipping times of a cheer or boost
    /// tween, and _tweenTime runs from 0 past 1 across it.
    /// </summary>
    private double _currentElapsed = 0;   // 経過時間
    private double _targetElapsed  = -1.0f; // 移動先到着予定時間
    private float _tweenTime; // 補完計算用

    /// <summary>
    /// Grid origin of the shipping's departure area, set in Move and subtracted from path points;
    /// it is zero until Move runs.
    /// </summary>
    private Vector2 origin;

    /// <summary>
    /// Only builds the object and its prefab; no position is set and no polling starts until Move
    /// is called with the shipping.
    /// </summary>
    public static GameObject InstantiateFromShipping(ShippingModel.Shipping shipping)
    {
        GameObject go = new GameObject();
        go.name = shipping.id;

        ShippingModel.Segment segment = shipping.GetCurrentSegment();

        //アイコンとは別に乗り物用のPrefabを作る
        string resourcePath = VehicleModel.GetResourcePath(segment.type, shipping.user_vehicle.vehicle_id);
        
        GameObject vehicleObj = UnityEngine.Object.Instantiate(Resources.Load(resourcePath), Vector3.zero, Quaternion.identity) as GameObject;
        vehicleObj.transform.parent = go.transform;
        MapVehicleComponent m = go.AddComponent<MapVehicleComponent>();
        m.shipping = shipping;
        m.vehicleObj = vehicleObj;
        return go;
    }

    public virtual void Awake(){
        //アイコンObjectのPrefabにはコンポーネントのほうが入ってるので初期化する必要がある
        _direction =  GetComponentInChildren<VehicleDirectionComponent>();
    }

    /// <summary>
    /// Cheer and boost tween every frame; plain MOVE relies on the 0.5 s UpdateMove poll.
    /// </summary>
    public virtual void Update()
    {
     if(mode == Mode.CHEER)  UpdateCheer();
      else if(mode == Mode.BOOST) UpdateBoost();
        
    }

    /// <summary>
    /// Called by the 0.5 s poll in MOVE mode and directly each frame during a tween, so both paths
    /// draw from the shipping's current elapsed time.
    /// </summary>
    public virtual void UpdateMove()
    {
        // 途中で船に沈められた（トラブル）場合は表示を消す
        if (shipping.is_transferred)
        {
            // A transferred shipping is hidden and its polling stopped for good.
            CancelInvoke();//重複して呼ばないように
            gameObject.SetActiveRecursively(false);
        }
        else
        {
            ShippingModel.Segment segment = shipping.GetCurrentSegment();
            double elapsed = segment.GetSegmentElapsed(shipping.GetElapsed());

            SetPosition(segment, elapsed);
        }
    }

    private void UpdateCheer()
    {
        // Cheer runs the tween over 1 second; boost below scales time by 0.2, so it takes 5
        // seconds.
        _tweenTime += Time.deltaTime;
        // Once the tween passes 1, Move sets the mode back to MOVE and restarts polling from the
        // shipping's new elapsed time.
        if (_tweenTime > 1)
        {
            //終点でmode移行を元に戻す
            Move(shipping);
            return;
        }
        // Writes the eased time back into the shipping, so the model itself is advanced, not only
        // the drawn position.
        shipping.SetElapsed(InterpEaseOutSine(_currentElapsed, _targetElapsed, _tweenTime));
        UpdateMove();
    }

    private void UpdateBoost()
    {
        _tweenTime += Time.deltaTime * 0.2f;
        if (_tweenTime > 1)
        {
            //終点でmode移行を元に戻す
            Move(shipping);
            return;
        }
        shipping.SetElapsed(InterpEaseOutSine(_currentElapsed, _targetElapsed, _tweenTime));
        UpdateMove();
    }

    // 他のコンポーネント状態を一定にリセットし元々のスケジュールどおりの移動させる
    public virtual void Move(ShippingModel.Shipping shipping)
    {
        _tweenTime = 0;
        mode = Mode.MOVE;
        this.shipping = shipping;
        ShippingModel.Segment currentSegment = shipping.GetCurrentSegment();
        _segmentType = currentSegment.type;

        // Truncated to whole units before placing the vehicle.
        int segment_elapsed = (int)currentSegment.GetSegmentElapsed(shipping.GetElapsed());
        // 移動経路のオフセットを計算
        int areaId = shipping.from.area;
        AreaModel.Area area = GameModels.master.areas[areaId];
        origin = new Vector2(area.origin_x, area.origin_y);
        SetPosition(currentSegment, segment_elapsed);

        if (IsInvoking()) CancelInvoke();
        InvokeRepeating("UpdateMove", 0, 0.5f);
    }

    // elapsedまで早送りする
    public virtual void Cheer(double elapsed)
    {
        // The request is ignored while boosting, when it would move time backwards, or when it
        // would shorten a running cheer; accepting it cancels the poll so that Update alone drives
        // the tween.
        double currentElapsed = shipping.GetElapsed();
        Debug.Log ("[CHEER] current:" + currentElapsed + " newtime:" + elapsed);
        if (mode == Mode.BOOST)
        {
            Debug.LogWarning("cheer canseled : now boosting");
        }
        else if (elapsed < currentElapsed)
        {
            Debug.LogWarning("cheer canseled : elapsed:" + elapsed + " _currentElapsed:" + currentElapsed);
        } else if (mode == Mode.CHEER && elapsed < _targetElapsed)
        {
            Debug.LogWarning("cheer canseled : elapsed:" + elapsed + " _targetElapsed:" + _targetElapsed);
        }
        else
        {
            mode = Mode.CHEER;
            _tweenTime = 0f;
            _currentElapsed = currentElapsed;

            if (IsInvoking()) CancelInvoke();
            _targetElapsed = elapsed;
        }
    }

    public virtual void Boost()
    {
        // elapsedはend_timeではなく、配送終了予定時間であるelapsedである必要がある
        Cheer((double)shipping.time);
        // Set after Cheer so that Cheer's own BOOST check does not cancel it; the target is the
        // shipping's total time.
        mode = Mode.BOOST;
    }

    /// <summary>
    /// The interpolation parameter is the share of the segment's time already passed, e.g.
    /// segment_elapsed 30 of segment.time 120 gives 0.25 along the path.
    /// </summary>
    private void SetPosition(ShippingModel.Segment segment, double segment_elapsed)
    {
        // 前回と乗り物が変わっていたら新しいGameObjectに移し変え
        if (_segmentType != segment.type)
        {
            ChangeVehicle(segment.type,_segmentType);
            _segmentType = segment.type;
        }

        // GameObjectの新しい位置を設定

        Vector2 p = Interp(segment.path, (float)(segment_elapsed / segment.time));  // 移動経路の補完計算のためにそのイメージに振り分け

        transform.localPosition = MapUtil.IndexToPosition3D(p - origin);
    }

     private void ChangeVehicle(ShippingModel.SegmentType type,ShippingModel.SegmentType fromType)
    {
        //一応前のオブジェクトを記憶
        GameObject previousObj = vehicleObj;

        //プレファブからインスタンスを作成
        string resourcePath = VehicleModel.GetResourcePath(type, shipping.user_vehicle.vehicle_id);
        // The new prefab is placed at the vehicle's current world position before the old one is
        // destroyed.
        vehicleObj = UnityEngine.Object.Instantiate(Resources.Load(resourcePath), this.transform.position, Quaternion.identity) as GameObject;
        //親に代入
        vehicleObj.transform.parent = this.transform;

        //方向設定をやり直し
        _direction = null;
        // The direction component must come from the new prefab, because Interp calls setDirection
        // on _direction every time it runs.
        _direction = vehicleObj.GetComponent<VehicleDirectionComponent>();

        // Air segments raise the icon by 5 and leaving air lowers it by 5, keeping the two
        // balanced.
        if(type == ShippingModel.SegmentType.AIR)UpIcon();
        if(fromType == ShippingModel.SegmentType.AIR)DownIcon();
        //前のオブジェクトを削除
        Destroy(previousObj);
    }

    /// <summary>
    /// Linear interpolation by t from 0 to 1, e.g. 3 points and t 0.75: 2 sections, currPt 1, u
    /// 0.5, so the result is midway between pts[1] and pts[2]. At t 1 the clamp keeps currPt at 1
    /// with u 1, returning the last point. It needs at least two points.
    /// </summary>
    private Vector2 Interp(System.Collections.Generic.List<Vector2> pts, float t)
    {
        int numSections = pts.Count - 1;
        int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
        float u = t * numSections - currPt;
        Vector2 a = pts[currPt];
        Vector2 b = pts[currPt + 1];
        _direction.setDirection(b-a);
        return a * (1 - u) + b * u;
    }

    /*
     * const __   :到着時間 time
     * startvalue :開始点  _currentElapsed
     * targetvalue:終点   _targetElapsed
     * curvalue:現状の引数
     * */
    private double InterpEaseOutSine(double start, double end, float value)
    {
        // Eases out from start to end as value goes from 0 to 1, e.g. start 10, end 20, value 0.5
        // gives about 17.07. The tween callers stop before value exceeds 1.
        end -= start;
        return end *(Mathf.Sin(value / 1 * (Mathf.PI * 0.5f))) + start;
    }


    public virtual void SetIcon(GameObject go)
    {
        _icon = go;
    }

    public virtual void SetIcon(GameObject go,Transform parent,Vector3 localPosition)
    {
        SetIcon(go);
        go.transform.parent = parent;
        go.transform.localPosition = localPosition; 
    }

    public virtual void UpIcon()
    {
        // Raises the icon 5 units; the matching DownIcon lowers it by the same amount.
        if(_icon == null)return;
        _icon.transform.localPosition = new Vector3(_icon.transform.localPosition.x,_icon.transform.localPosition.y+ 5,_icon.transform.localPosition.z);
    }

    public virtual void DownIcon()
    {
        if(_icon == null)return;
        _icon.transform.localPosition = new Vector3(_icon.transform.localPosition.x,_icon.transform.localPosition.y- 5,_icon.transform.localPosition.z);

    }

    public virtual void RemoveIcon()
    {
        if (_icon)
        {
            Destroy(_icon);
            _icon = null;
        }
    }
}
