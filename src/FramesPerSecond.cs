/*
 * Shows a frame rate on the attached GUIText, refreshed every updateInterval seconds. Start
 * disables the component when no GUIText exists, so Update never runs without one.
 */
using UnityEngine;

[System.SerializableAttribute]
public class FramesPerSecond : MonoBehaviour
{
    public float updateInterval;
    private float accum;
    private int frames;
    private float timeleft;

    public FramesPerSecond()
    {
        this.updateInterval = 0.5f;
    }

    public virtual void Start()
    {
        if (!this.guiText)
        {
            print("FramesPerSecond needs a GUIText component!");
            this.enabled = false;
            return;
        }
        this.timeleft = this.updateInterval;
    }

    public virtual void Update()
    {
        this.timeleft = this.timeleft - Time.deltaTime;
        // Adds this frame's instantaneous rate scaled by timeScale. For example, deltaTime 0.02 at
        // timeScale 1 adds 50.
        this.accum = this.accum + (Time.timeScale / Time.deltaTime);
        this.frames = this.frames + 1;
        if (0 < this.timeleft)
        {
            return;
        }
        // Displays the mean of the per-frame rates, so accum 1500 over 30 frames shows 50.00.
        this.guiText.text = string.Empty + (this.accum / this.frames).ToString("f2");
        this.timeleft = this.updateInterval;
        this.accum = 0;
        this.frames = 0;
    }
}
