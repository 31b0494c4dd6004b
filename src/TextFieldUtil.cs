/*
 * Adds placeholder and error labels to the UITextField on the same GameObject. Start clears the
 * field and hooks the focus and commit delegates, which OnDestroy removes again. Focusing hides
 * the placeholder and the error, and committing an empty field brings the placeholder back.
 * ShowError swaps the placeholder for a message and clears the input.
 */
using UnityEngine;
using System;

[Serializable]
[RequireComponent (typeof (UITextField))]
public class TextFieldUtil : MonoBehaviour
{
	//placeholder
	public string defaultString = "6 to 12 charactors";
	public SpriteText defaultText;
	private Color defaultColor = new Color(0.6f, 0.6f, 0.6f, 1.0f);
	
	//error
	public SpriteText errorText;
	private Color errorColor = new Color(0.89f, 0.18f, 0.18f, 1.0f);
	
	//text field
	protected UITextField tf;
	
	public virtual void Start()
	{
		tf = GetComponent<UITextField>();
		
		//init
		tf.Text = string.Empty;
		tf.AddFocusDelegate(OnFocus);
		tf.AddCommitDelegate (OnCommit);
		
		//initialize colors
		if (defaultText)
			defaultText.SetColor(defaultColor);
		if (errorText)
		{
			errorText.SetColor(errorColor);
			// The error label starts hidden, and only ShowError turns it on.
			errorText.gameObject.SetActiveRecursively(false);
			HideError();
		}
	}
	
	public virtual void OnDestroy()
	{
		tf.RemoveFocusDelegate(OnFocus);
		tf.RemoveCommitDelegate (OnCommit);
	}
	
	public virtual void ShowError(string message)
	{
		//hide default
		if (defaultText)
			defaultText.gameObject.active = false;
		errorText.gameObject.SetActiveRecursively(true);
		
		errorText.Text = message;
		tf.Text = string.Empty;
	}
	
	public virtual void HideError()
	{
		if (errorText)
			errorText.gameObject.SetActiveRecursively(false);
	}
	
	public virtual void OnFocus(UITextField field)
	{
		Debug.Log("OnFocus");
		if (defaultText)
		{
			// HideError is reached here only when a placeholder label is assigned.
			defaultText.gameObject.active = false;
			HideError();
		}
	}

	
	public virtual void OnCommit(IKeyFocusable control)
	{
		Debug.Log("OnCommit");
		
		if (defaultText && tf.Text.Length == 0)
		{
			defaultText.gameObject.active = true;
			HideError();
		}
		
	}	
	
	public virtual void Main()
	{
	}
}
