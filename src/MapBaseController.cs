/*
 * Base for map controllers: Awake takes the area data from GameModels and OnDestroy clears it. The
 * four map input hooks do nothing until a subclass overrides them.
 */
using UnityEngine;

[System.Serializable]
public partial class MapBaseController : MonoBehaviour
{
    public AreaDataModel areaData;
    public MapObjIconFactory iconFactory;

    public virtual void Awake()
    {
        areaData = GameModels.area_data;        
    }

    public virtual void OnDestroy()
    {
        areaData = null;
    }

    public virtual void OnMapDown() { }
    public virtual void OnMapDrag() { }
    public virtual void OnMapUp() { }
    public virtual void OnMapClick() { }
}
