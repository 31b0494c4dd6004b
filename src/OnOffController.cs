/*
 * Moves a thumb object between local x = 7.7 (on) and x = -7.7 (off) and keeps onFlag matching its
 * position. Slide(bool) jumps there at once and raises no event. Slide() and ButtonTap flip the
 * state with a 0.25 s iTween move, then dispatch eventName with the new value.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class OnOffController : MonoBehaviour
{
    public virtual void Slide(bool isOn)
    {
        //ON
        if (isOn)
        {
            // Only x changes; y and z of the thumb's local position are kept.
            float x = 7.7f;
            Vector3 pos = thumb.transform.localPosition;
            pos.x = x;
            thumb.transform.localPosition = pos;
        }
        else //OFF
        {
            float x = -7.7f;
            Vector3 pos = thumb.transform.localPosition;
            pos.x = x;
            thumb.transform.localPosition = pos;
        }

        onFlag = isOn;
    }
    public virtual void ButtonTap()
    {
        Slide();
    }
    public virtual void Slide()
    {
        if (onFlag)
        {
            // The flag is flipped right after the tween starts, so it already holds the target
            // state while the thumb is still moving.
            iTween.MoveTo(thumb, new Hash() { { "x", -7.7f }, { "time", 0.25f }, { "islocal", true } });
            onFlag = false;
        }
        else
        {
            iTween.MoveTo(thumb, new Hash() { { "x", 7.7f }, { "time", 0.25f }, { "islocal", true } });
            onFlag = true;
        }

        // When eventName is left empty, the toggle changes silently and no listener is told.
        if (eventName != string.Empty)
            EventDispatcher.dispatchEvent(eventName, onFlag);
       
    }
    public virtual void Main() { }
    public GameObject thumb;
    public string eventName = string.Empty;
    private bool onFlag = false;
}
