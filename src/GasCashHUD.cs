/*
 * Draws two debug buttons with Unity's immediate-mode GUI that bring in and dismiss the
 * controller's button panel.
 */
using UnityEngine;

public class GasCashHUD : MonoBehaviour
{
    public GasCashController gasCashController;

    public virtual void OnGUI()
    {
        // BringInのボタン
        if (GUI.Button(new Rect(0, 200, 100, 50), "BringIn"))
            gasCashController.ButtonOn();

        // Dismissのボタン
        if (GUI.Button(new Rect(0, 250, 100, 50), "Dismiss"))
            gasCashController.ButtonOff();
    }

    public virtual void Main()
    {
    }
}
