/*
 * Test observer that logs the angle in degrees between pos1 and pos2 every frame.
 */
using UnityEngine;

[System.Serializable]
public class TestMonoObserver : MonoObserver
{
	public int test;
	
	public Vector3 pos1;
	public Vector3 pos2;
	
	public TestMonoObserver() : base() {
		test = 10;
	}
	
	public virtual void Update() {
		Debug.Log("angle:" + Vector3.Angle(pos1, pos2));
	}
}
