/*
 * Base MonoBehaviour for the test panels: it routes back and scene-change requests to an assigned
 * delegate, and offers empty Format and Main hooks that panels override.
 */
using UnityEngine;

[System.Serializable]
public class TestGUIDrawer : MonoBehaviour
{
    /// <summary>
    /// The owner must assign this; while it is null, both requests below only log a warning.
    /// </summary>
    public IGUIDrawerDelegate @delegate;


    #region from MonoBehaviour

    public virtual void Format() {}
    
    #endregion

    public virtual void BackSceneDelegate()
    {
        if (@delegate != null)
        {
            @delegate.OnBackScene(this);
        }
        else
        {
            Debug.LogWarning("not set delegate");
        }
    }

    public virtual void ChangeSceneDelegate(MapSceneTest.TestGUISceneMode mode)
    {
        if (@delegate != null)
        {
            @delegate.OnChangeScene(this, mode);
        }
        else
        {
            Debug.LogWarning("not set delegate");
        }
    }
    public virtual void Main() {}
    
    public interface IGUIDrawerDelegate
    {
        void OnBackScene(TestGUIDrawer mono);
        void OnChangeScene(TestGUIDrawer mono, MapSceneTest.TestGUISceneMode mode);
    }
}
