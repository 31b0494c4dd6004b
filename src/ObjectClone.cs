/*
 * Clones the original object once at the target's position and rotation, parented under the
 * target; Delete destroys that clone.
 */
using UnityEngine;
using System;

[Serializable]
public class ObjectClone : MonoBehaviour
{
	public GameObject original;
	public GameObject target;
	private GameObject temp;
	
	public void Add()
	{
		if(original==null || target==null) return;
		if(temp!=null) return;
		temp = (GameObject)Instantiate(original, target.transform.position, target.transform.rotation);
		temp.transform.parent = target.transform;
	}
	
	public void Delete()
	{
		if(temp==null) return;
		Destroy(temp);
	}
	
	public void Main(){}
}
