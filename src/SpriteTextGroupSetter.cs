/*
 * Sets the text of one label in an inspector-assigned array, silently ignoring any index outside 0
 * to labels.Length - 1.
 */
using UnityEngine;
using System;

[Serializable]
public class SpriteTextGroupSetter : MonoBehaviour
{
	public SpriteText[] labels;
		
	public virtual void SetText(int index, string txt)
	{
		if (index < 0 || index >= labels.Length)
			return;
		labels[index].Text = txt;
	}
	
	public virtual void Main()
	{	
	}		
}
