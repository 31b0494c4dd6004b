using UnityEngine;

public class RouteInfoController : MonoBehaviour {
	
	// Use this for initialization
	public virtual void Start () {
	}
}
