/*
 * Captures screenshots to files. Capture2 uses Unity's built-in capture. The Capture coroutine
 * reads the finished frame into a texture and writes it as PNG. Start keeps the app running in the
 * background, and the render callbacks only log.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ScreenshotHelper : MonoBehaviour {
	
	// Use this for initialization
	public virtual void  Start (){
		Application.runInBackground = true;
	}
	
	// Update is called once per frame
	public virtual void  Update (){
		
	}
	
	public virtual void OnRenderObject() 
	{
		Debug.Log("OnRenderObject");
		string stringId = "Capture/502_" + Time.frameCount + ".png";
		Debug.Log(stringId);
	}
	
	public virtual void OnPostRender()
	{
		Debug.Log("OnPostRender");
	}
 
	public virtual void Capture2( string filePath ) 
	{
		Application.CaptureScreenshot(filePath);
	}
	
	public virtual IEnumerator Capture( string filePath )
	{
		// ReadPixels needs the frame fully rendered, so it waits for the end of the frame; Capture
		// must run through StartCoroutine.
		yield return new WaitForEndOfFrame();

		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D(width, height , TextureFormat.ARGB32 , false);
		tex.ReadPixels( new Rect(0, 0, width , height ), 0, 0);
		tex.Apply();

		var bytes = tex.EncodeToPNG();
		Destroy( tex );
 
		System.IO.File.WriteAllBytes( filePath , bytes );
	}

}
