/*
 * Keeps a private list of MonoBehaviour observers and lets subclasses notify them by method name.
 * Observers join and leave through the public methods. The protected SendMessageObserver overloads
 * forward a Unity SendMessage to each observer in the order they were added, with an optional
 * argument and options.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseModel : Object
{
    private List<MonoBehaviour> observers;

    protected BaseModel()
    {
        observers = new List<MonoBehaviour>();
    }

    public void AddObserver(MonoBehaviour observer)
    {
        for (int i=0; i<observers.Count; i++)
        {
            MonoBehaviour mb = observers[i];
            // An observer already in the list is not added again, so it gets one message per
            // broadcast.
            if (mb == observer)
            {
                observers[i] = observer;
                return;
            }
        }
        
        observers.Add(observer);
    }

    public void RemoveObserver(MonoBehaviour observer)
    {
        for (int i = 0; i < observers.Count; i++)
        {
            if (observers[i] == observer)
            {
                // Only the first match needs removing, because AddObserver never stores an
                // observer twice.
                observers.RemoveAt(i);
                return;
            }
        }
       
        // Reached only when the observer was never added or was already removed.
        Debug.LogWarning("No observers list:"+observer);
    }

    protected void SendMessageObserver<T>(string methodName, T value, SendMessageOptions options)
    {
        foreach (MonoBehaviour observer in observers)
        {
            observer.SendMessage(methodName, value, options);
        }
    }

    protected void SendMessageObserver<T>(string methodName, T value)
    {
        foreach (MonoBehaviour observer in observers)
        {
            observer.SendMessage(methodName, value);
        }
    }

    protected void SendMessageObserver(string methodName)
    {
        foreach (MonoBehaviour observer in observers)
        {
            observer.SendMessage(methodName);
        }
    }

    protected void SingletonError()
    {
        Debug.LogError(" class is Singleton. use GetInstance()");
    }
}
