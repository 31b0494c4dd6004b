/*
 * MakePopup returns the GameObject this component is attached to, whatever type is passed; each
 * case only breaks.
 */
using System;
using UnityEngine;

[Serializable]
public class PopupFactory : MonoBehaviour
{
    public PopupFactory()
    {
    }

    public virtual GameObject MakePopup(PopupFactoryType type)
    {
        switch (type)
        {
            case PopupFactoryType.TRANSPORTING:
            {
                break;
            }
            case PopupFactoryType.TEAM_FRIEND_TRANSPORTING:
            {
                break;
            }
            default:
            {
                break;
            }
        }
        return gameObject;
    }
}
