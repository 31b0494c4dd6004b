/*
 * Registers itself at Start with the TestMonoObserver on the same GameObject.
 */
using UnityEngine;

[System.Serializable]
public class TestMonoObserverListener : MonoBehaviour
{
	public virtual void Start() {
		TestMonoObserver mo = GetComponent<TestMonoObserver>();
		mo.AddObserver(this);
	}
	
	public virtual void test(int frame) {
		
	}
}
