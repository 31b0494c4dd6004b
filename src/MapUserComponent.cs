/*
 * Places a map resident on a random free city or branch tile, builds a random walk from there over
 * road-range tiles, and slides the object along that walk before starting another from where it
 * stopped. InstantiateFromUser builds the object and calls initPos and then initPath; initPath
 * builds the path and calls Move, which runs UpdateMove every 0.5 s through InvokeRepeating.
 * UpdateMove advances elapsed time and places the object with Interp, or, on arrival, calls
 * NextMove, which starts a fresh walk. The city list and its taken flags are static, so every
 * instance shares them. Pause, Resume, Hide and Show stop or restart that schedule and switch the
 * icon balloon between name, partner and plain looks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public partial class MapUserComponent : MonoBehaviour
{
    /// <summary>
    /// Base duration per path point; initPath multiplies it, plus a random 0 to 0.10, by the path
    /// length to get _targetElapsed.
    /// </summary>
    private float time = (float)0.1;                        // オブジェクト移動時間 (ms)
    public int index;                            //ユーザの番号
    public int status;

    public string imageUrl; //ユーザの画像URLｓとか
    [NonSerialized]
    public AreaDataModel areaData;
    public UserModel.User user;
    public GameObject userObj;
    public PackedSprite anim;

    public bool is_partner = false;                           // パートナーかどうか
    private GameObject _icon;

    private PackedSprite balloon;

    private GameObject image;
    private SpriteText text;

    /// <summary>
    /// Compared with _targetElapsed: below it the object is still moving, at or above it UpdateMove
    /// treats the walk as finished.
    /// </summary>
    private double _currentElapsed = 0;   // 経過時間
    private double _targetElapsed  = 0.1f; // 移動先到着予定時間
    private float _tweenTime;             // 補完計算用

    /// <summary>
    /// Tiles the current walk has already left, indexed [x, y]; it is rebuilt by each initPath so a
    /// walk never steps back onto a visited tile.
    /// </summary>
    private bool[,] blackArray;
    private Vector2 origin;

    private List<Vector2> path; 

    private bool finishAtCity = false;
    private bool isPause = false;
    private bool isHide = false;

    /// <summary>
    /// Shared by all instances: cities holds every city or branch tile, and blackCities marks, at
    /// the same index, whether a resident already started there.
    /// </summary>
    private static List<Vector2> cities;
    private static List<bool> blackCities;
    public static bool initedCities;
        
    public static GameObject InstantiateFromUser(UserModel.User _user, Transform parent, AreaDataModel _areaData, int index)
    {
         GameObject go = new GameObject();
         go.name = "User" + index;

         string resourcePath = "Map/Users/User" + index;

         GameObject user = UnityEngine.Object.Instantiate(Resources.Load(resourcePath), Vector3.zero, Quaternion.identity) as GameObject;
         user.transform.parent = go.transform;
         MapUserComponent u = go.AddComponent<MapUserComponent>();
         // areaData has to be set before initPos, which reads the map to build the city list.
         u.areaData = _areaData;

        Vector2 start =  u.initPos();
        Vector3 initPosition = MapUtil.IndexToPosition3D(start.x, start.y);
        go.transform.parent = parent;
        go.transform.localPosition = initPosition;

        u.userObj = user;
        u.index = index;

        u.imageUrl = _user.image;
        u.is_partner = _user.is_partner;
        u.user = _user;

        // Runs last because it needs areaData and the start tile, and it starts the movement
        // schedule.
        u.initPath(start);
        return go;
    }

    public virtual void Awake()
    {
        // Interp turns this child toward each step, so it has to be found before any movement.
        _direction = GetComponentInChildren<UserDirectionComponent>();
    }

    //初期位置の都市のリストを獲得
    public virtual void getCities()
    {
        // Only the first call builds the lists; a later instance with a different area keeps the
        // first area's cities.
        if (initedCities)
        {
            return;
        }

        initedCities = true;
        
        cities = new List<Vector2>();
        blackCities = new List<bool>();
        for (int i = 0; i < areaData.master_area.width; i++)
        {
            for (int j = 0; j < areaData.master_area.height; j++)
            {
                // Scanning is column by column, so cities are ordered by x, then y.
                if ((byte)areaData.master_area.matrix.GetValue(i, j) == (byte)AreaModel.MatrixType.CITY
                 || (byte)areaData.master_area.matrix.GetValue(i, j) == (byte)AreaModel.MatrixType.BRANCH)
                {
                    cities.Add(new Vector2(i, j));
                    blackCities.Add(false);
                }
            }
        }
    }

    //初期位置の都市のリストを獲得
    public static int getCitiesNumber(AreaDataModel _areaData)
    {
        // Counts the same tiles getCities collects, but reads only the given area and leaves the
        // static lists untouched.
        int result = 0;
        for (int i = 0; i < _areaData.master_area.width; i++)
        {
            for (int j = 0; j < _areaData.master_area.height; j++)
            {
                if ((byte)_areaData.master_area.matrix.GetValue(i, j) == (byte)AreaModel.MatrixType.CITY
                 || (byte)_areaData.master_area.matrix.GetValue(i, j) == (byte)AreaModel.MatrixType.BRANCH)
                {
                    result++;
                }
            }
        }
        return result;
    }

    //指定位置の都市配列を空いてるかを確認する
    public virtual bool checkAllBlackCities()
    {
        // Returns false as soon as one city is still free; only when every city is taken (or the
        // list is empty) are all flags cleared and true returned.
        for (int i = 0; i < blackCities.Count; i++)
        {
            if(!blackCities[i])
            {
                return false;
            }
        }
        for (int j = 0; j < blackCities.Count; j++)
        {
            blackCities[j] = false;
        }
        return true;
    }

    public virtual Vector2 initPos()
    {
        int random;
        getCities();
        // Clearing the flags when every city is taken lets the loop below always find a free one,
        // as long as at least one city exists.
        checkAllBlackCities();
        // The seed is Time.time cut to whole seconds, so residents created in the same second draw
        // the same sequence; 3.7 s gives seed 3.
        System.Random r = new System.Random((int)Time.time);
        while (true)
        {
             // Draws until it hits a city not taken yet, then claims it so later residents start
             // elsewhere.
             random = r.Next(0, cities.Count);
             if (!blackCities[random])
             {
                 blackCities[random] = true;
                 return cities[random];
             }
        }
    }

    public virtual void initPath(Vector2 from)
    {
        path = new List<Vector2>();
        path.Add(from);
        resetBlackArray();

        int i, j;
        // getNextPath takes x first, so j holds x and i holds y here.
        j = (int)from.x;
        i = (int)from.y;
        System.Random r = new System.Random((int)Time.time);
        finishAtCity = false;
        while (!finishAtCity)
        {
            Vector2 p = getNextPath(j, i,r); j = (int)p.x; i = (int)p.y;
            // (-1, -1) means no unvisited neighbour, so the walk ends on a road tile and
            // finishAtCity stays false.
            if (j == -1 && i == -1)
            {
                break;
            }
            path.Add(p);
        }
        _currentElapsed = 0;
        // Example: a 5-point path with a draw of 4 gives 5 * (0.1 + 0.04) = 0.7.
        _targetElapsed = path.Count * (time + r.Next(0, 11) * 1.0f / 100);
        Move();
    }
    
    //すでに住人の通った経路を作成(空きは0)
    public virtual void resetBlackArray()
    {
        blackArray = ((bool[,])(Array.CreateInstance(typeof(bool),areaData.master_area.width, areaData.master_area.height)));
        for (int i = 0; i < areaData.master_area.width; i++)
        {
            for (int j = 0; j < areaData.master_area.height; j++)
            {
                blackArray.SetValue(false, i, j);
            }
        }
    }

    public virtual Vector2 getNextPath(int i, int j,System.Random r)
    {
        // One slot per neighbour: 0 is x-1, 1 is y-1, 2 is x+1, 3 is y+1; each holds that tile's
        // type or -1 if it can't be entered.
        int[] v = new int[]{ -1, -1, -1, -1 };
        byte[,] matrix = areaData.master_area.matrix;
        int width = areaData.master_area.width;
        int height = areaData.master_area.height;
        // A neighbour can be entered when it lies on the map, has not been visited and its type
        // lies between ROAD and AIRPORT inclusive.
        if (i > 0
        && !(bool)blackArray.GetValue(i - 1, j)
        && (byte)matrix.GetValue(i - 1, j) >= (byte)AreaModel.MatrixType.ROAD
        && (byte)matrix.GetValue(i - 1, j) <= (byte)AreaModel.MatrixType.AIRPORT)
        {
            v[0] = (byte)matrix.GetValue(i - 1, j);
        }
        if (j > 0
        && !(bool)blackArray.GetValue(i, j - 1)
        && (byte)matrix.GetValue(i, j - 1) >= (byte)AreaModel.MatrixType.ROAD
        && (byte)matrix.GetValue(i, j - 1) <= (byte)AreaModel.MatrixType.AIRPORT)
        {
            v[1] =  (byte)matrix.GetValue(i, j - 1);
        }
        if (i < width - 1
        && !(bool)blackArray.GetValue(i + 1, j)
        && (byte)matrix.GetValue(i + 1, j) >= (byte)AreaModel.MatrixType.ROAD
        && (byte)matrix.GetValue(i + 1, j) <= (byte)AreaModel.MatrixType.AIRPORT)
        {
            v[2] =  (byte)matrix.GetValue(i + 1, j);
        }
        if (j < height - 1
        && !(bool)blackArray.GetValue(i, j + 1)
        && (byte)matrix.GetValue(i, j + 1) >= (byte)AreaModel.MatrixType.ROAD
        && (byte)matrix.GetValue(i, j + 1) <= (byte)AreaModel.MatrixType.AIRPORT)
        {
            v[3] =  (byte)matrix.GetValue(i, j + 1);
        }

        if (v[0] == -1 && v[1] == -1 && v[2] == -1 && v[3] == -1)
        {
            return new Vector2(-1, -1);
        }

        while (true)
        {
            // Draws directions until it hits a valid slot; at least one exists here, so the loop
            // ends.
            int sel = r.Next(0, 4);
            if (v[sel] == -1) continue;
            // The tile being left is marked, not the one entered, so the next step can't come back
            // to it.
            blackArray.SetValue(true, i, j);
            switch (sel)
            {
                case 0:
                    // Entering any allowed tile other than ROAD ends the walk; initPath stops
                    // looping and UpdateMove hides the object on arrival.
                    if (v[sel] != (int)AreaModel.MatrixType.ROAD) finishAtCity = true;
                    return new Vector2(i - 1, j);
                case 1:
                    if (v[sel] != (int)AreaModel.MatrixType.ROAD) finishAtCity = true;
                    return new Vector2(i, j - 1);
                case 2:
                    if (v[sel] != (int)AreaModel.MatrixType.ROAD) finishAtCity = true;
                    return new Vector2(i + 1, j);
                case 3:
                    if (v[sel] != (int)AreaModel.MatrixType.ROAD) finishAtCity = true;
                    return new Vector2(i, j + 1);
            }
        }
    }

    public virtual void UpdateMove()
    {
        //自分自身から辿ってるからthis省略しても問題なさそう
        MapUserComponent self = this;
        if (isPause)//シーンタップされたら止まる
        {
            // Cancelling stops this repeating call as well, so a paused resident is idle until
            // Resume starts it again.
            if (IsInvoking()) CancelInvoke();
            if (anim) anim.PlayAnim("stop");
            SetName();
            // Elapsed time goes back by one frame's delta while paused.
            _currentElapsed -= Time.deltaTime;
        }
        //終点に着いたら
        else if (_currentElapsed >= (_targetElapsed))
        {
            // Stops the repeating UpdateMove first so the arrival branch runs once, not again
            // every 0.5 s before NextMove.
            CancelInvoke();//重複して呼ばないように
            // Only a walk that reached a non-road tile hides for 3 s; a dead end on a road starts
            // the next walk at once.
            if (finishAtCity)
            {
                //終点で表示を消す
                gameObject.SetActiveRecursively(false);
                //他の街に行くまで時間差を設ける
                Invoke("NextMove", 3f);
            }
            else NextMove();
         }
        else
        {
            //移動途中の場合
            self.SetPosition();

            //経過時間を増やしていく
            _currentElapsed += Time.deltaTime;   // 経過時間の加算
        }
    }

    public virtual void Hide()
    {
        isHide = true;
        // Stops both the repeating UpdateMove and any pending NextMove.
        if (IsInvoking()) CancelInvoke();
        gameObject.SetActiveRecursively(false);
    }

    public virtual void Show()
    {
        //自分自身から辿ってるからthis省略しても問題なさそう
        MapUserComponent self = this;
        isHide = false;
        gameObject.active = true;
        // _icon must have been set through SetIcon before Show is called.
        _icon.active = true;
        if (image) image.active = true;
        self.SetPosition();
        //例外処理（Move()が一回も呼ばれていない可能性があるため）
        if (IsInvoking()) CancelInvoke();
        // Elapsed time is not reset, so movement continues from where it stopped.
        InvokeRepeating("UpdateMove", 0, 0.5f);
    }

    public virtual void NextMove()
    {
        // Brings back the objects the arrival branch hid.
        gameObject.active = true;
        userObj.active = true;
        _icon.active = true;
        if (image) image.active = true;

        //最後の要素を実行
        UnityEngine.Vector2 from = path[path.Count- 1];
        //新しい時間を設定し新たに移動を始める
        initPath(from);
    }

    public virtual void Move()
    {
        //自分自身から辿ってるからthis省略しても問題なさそう
        MapUserComponent self = this;
        // Restarts the walk from its first point; the zero-delay InvokeRepeating runs UpdateMove
        // at once.
        _tweenTime = 0;
        _currentElapsed = 0;
        self.SetPosition();
        if (IsInvoking()) CancelInvoke();
        InvokeRepeating("UpdateMove", 0, 0.5f);
    }

   
    public virtual void Resume()
    {
        // Does nothing unless Pause was called first.
        if (isPause == false) return;

        status = 0;
        isPause = false;
        // Restarts UpdateMove only if nothing is scheduled, so the schedule is not doubled.
        if (!IsInvoking()) InvokeRepeating("UpdateMove", 0, 0.5f);
        if (anim) anim.PlayAnim("move");
        // Replaces the name balloon that UpdateMove showed while paused.
        if (is_partner) SetPartner();
        else SetNotPartner();
    }

    public virtual void Pause()
    {
        isPause = true;
    }

    public virtual bool IsPause()
    {
        return isPause;
    }

    public virtual void SetPartner()
    {
        // The first PackedSprite and SpriteText under _icon are cached on first use; _icon must be
        // set by then.
        if(balloon == null||text == null){
            balloon = _icon.GetComponentsInChildren<PackedSprite>()[0];
            text = _icon.GetComponentsInChildren<SpriteText>()[0];
        }
        balloon.PlayAnim("balloon_partner");
        text.gameObject.active = false;
        if (image) image.active = true;
    }

    public virtual void SetNotPartner()
    {
        if(balloon == null||text == null){
            balloon = _icon.GetComponentsInChildren<PackedSprite>()[0];
            text = _icon.GetComponentsInChildren<SpriteText>()[0];
        }
        balloon.PlayAnim("balloon");
        text.gameObject.active = false;
        if (image) image.active = true;
    }

    public virtual void SetName()
    {
        if(balloon == null||text == null){
            balloon = _icon.GetComponentsInChildren<PackedSprite>()[0];
            text = _icon.GetComponentsInChildren<SpriteText>()[0];
        }
        // Shows the user's name in the balloon and hides the profile image, which SetPartner and
        // SetNotPartner show again.
        balloon.PlayAnim("name_balloon");
        text.gameObject.active = true;
        text.text = user.name;
        if (image) image.active = false;
    }

    private void SetPosition() //set current position
    {
        //自分自身から辿ってるからthis省略しても問題なさそう
        MapUserComponent self = this;

        // 移動経路のオフセットを計算
        Vector2 origin = new Vector2(0,0);
        // Past the target time, or on a one-tile path, the position is left where it was.
        if (_currentElapsed < _targetElapsed && path.Count > 1)
        {
            // The fraction of elapsed time picks the point on the path; 0.35 / 0.7 gives 0.5,
            // halfway along.
            Vector2 u = self.Interp(path, (float)(_currentElapsed / _targetElapsed));       // 移動経路の補完計算のためにそのイメージに振り分け
            transform.localPosition = MapUtil.IndexToPosition3D(u - origin);
        }
    }

    private Vector2 Interp(List<Vector2> pts, float t)
    {
        // Linear interpolation over equal-length sections: with 5 points there are 4, and t = 0.6
        // gives 2.4, so currPt 2, u 0.4 and 0.6 * pts[2] + 0.4 * pts[3].
        int numSections = pts.Count - 1;
        // The Min keeps t = 1 in the last section instead of indexing past the end.
        int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
        float u = t * numSections - currPt;
        if(currPt > pts.Count- 2 || currPt < 0)
            LogUtil.LogA("currPt",currPt);
        Vector2 a = pts[currPt];
        Vector2 b = pts[currPt + 1];
        // The child faces along the current section.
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
        // Returns start + (end - start) * sin(value * pi / 2): value 0 gives start, 1 gives end,
        // easing out near the end.
        end -= start;
        return end *(Mathf.Sin(value / 1 * (Mathf.PI * 0.5f))) + start;
    }

    //画像をロードする
    public virtual void SetImage(Transform parent)
    {
        GameObject go = null;
        // A URL longer than one character gets placeholder sprite "Images/Status/1" and a
        // download; otherwise the value names the sprite, "3" giving "Images/Status/3".
        if(imageUrl.Length > 1)
            go = GameObjectUtil.InstantiateSpriteFromPath( "Images/Status/1", new Vector3(0, 23, -1), parent, "Default");
        else
            go = GameObjectUtil.InstantiateSpriteFromPath( "Images/Status/"+imageUrl, new Vector3(0, 23, -1), parent, "Default");
       
        go.transform.localScale = new Vector3(0.9f,0.9f, 0.9f);
        image = go;
        //ご自身の画像を取得
        if(imageUrl.Length > 1)
            StartCoroutine(ProfileIconLoad(imageUrl, parent));
    }

    public virtual void SetIcon(GameObject go)
    {
        _icon = go;
    }

    public virtual void SetIcon(GameObject go,Transform parent,Vector3 localPosition)
    {
        // Parent and image come before the balloon state because SetPartner and SetNotPartner look
        // up sprites under _icon.
        SetIcon(go);
        go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        SetImage(go.transform);

        if (is_partner) SetPartner();
        else SetNotPartner();
    }

    public virtual void RemoveIcon()
    {
        if (_icon)
        {
            // Clears the reference too, so the null checks in other methods treat the icon as
            // gone.
            Destroy(_icon);
            _icon = null;
        }
    }

    //コルーチンを呼ぶ
    public virtual IEnumerator ProfileIconLoad(string url, Transform target)
    {
        // Waits for the download; on error it logs and keeps the placeholder.
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null) { LogUtil.LogA("www.error",www.error); yield break; }
        // The placeholder sprite is replaced only once the download succeeds.
        if (image) Destroy(image);

        Texture2D tex = null;
        // LoadImage replaces the 50x50 size with the downloaded image's own size; the sprite is
        // drawn 8.8 by 8.8 at the placeholder's offset.
        tex = new Texture2D(50, 50);
        tex.LoadImage(www.bytes);
        GameObject go = GameObjectUtil.InstantiateSpriteFromTexture(tex, 8.8f, 8.8f, new Vector3(0, 23, -1), target.transform, "Default");
        go.name = "iconService"; 
        image = go;

        LogUtil.LogA("IMAGE GAME OBJECT CREATED", user.name);
    }
}
