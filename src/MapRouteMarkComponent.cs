/*
 * The component attaches to an object but does nothing, since Update is empty.
 */
using UnityEngine;

[System.Serializable]
public class MapRouteMarkComponent : MonoBehaviour
{
  public virtual void Update () {
  }
}
