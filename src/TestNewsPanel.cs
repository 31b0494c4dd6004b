/*
 * Lists the user's notifications as buttons, with a back button that hands control to the
 * delegate. OnEnable takes the list from the user model, and OnDisable drops it. Pressing an entry
 * accepts it through the relay model when it is exactly a relay offer, then removes it from the
 * user model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class TestNewsPanel : TestGUIDrawer
{
    public Rect backButtonRect;
    public List<UpdateModel.BaseUpdate> notifications;    
    public TestNewsPanel()
    {
        backButtonRect = new Rect(0, 0, 100, 80);
    }
    
    public virtual void  OnGUI()
    {
        DrawBackButton();
        DrawNewsList();
    }
    
    public virtual void  OnEnable()
    {
        notifications = GameModels.user.Notifications();
    }
    
    public virtual void  OnDisable()
    {
        notifications = null;
    }
    
    private void  DrawBackButton()
    {
        if (GUI.Button(backButtonRect, "back"))
        {
            SoundManager.SE("select");
            BackSceneDelegate();
        }   
    }
    
    private void  DrawNewsList()
    {
        GUILayout.BeginArea(new Rect(0, 80, Screen.width, Screen.height));
        // An empty list shows a placeholder box, and the loop below then draws nothing.
        if (notifications.Count == 0)
        {
            GUILayout.Box("NEWS is null");
        }
        // Iterates from the last index down, so with three entries the buttons read 2, 1 and 0,
        // each followed by the entry's text.
        for (var i = notifications.Count - 1; i >= 0; --i)
        {
            string text = notifications[i].ToString();
            if (GUILayout.Button(i + ":" + text))  ButtonPressed(notifications[i], i );
        }
        GUILayout.EndArea();
    }
    
    private void  ButtonPressed(UpdateModel.BaseUpdate update, int index)
    {
        string text = update.ToString();    
        Debug.Log("pressed -- " + text);

        // Exact type match, so a subclass of RelayOffer is only removed, not accepted.
        if (update.GetType() == typeof(UpdateModel.RelayOffer))
        {
            UpdateModel.RelayOffer offer = (update as UpdateModel.RelayOffer);
            GameModels.relay.CallAccept(offer.offer_id, new CallableAction<LevelUpResponse, Hashtable>(delegate(LevelUpResponse response, Hashtable error) {}));
        }
        GameModels.user.RemoveNotification(update);
    }

    public override void Main() {}
}
