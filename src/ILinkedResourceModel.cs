/*
 * Base class whose virtual getResource returns a boxed 0 unless a subclass overrides it.
 */
using UnityEngine;
using System;

[Serializable]
public class ILinkedResourceModel {
	public ILinkedResourceModel() {
	}
	
	virtual public object getResource() {
		return 0;
	}
}
