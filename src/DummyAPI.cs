/*
 * Loads a text asset by path from Resources under dummyapi/ and returns either its text or its
 * JSON-decoded value.
 */
using UnityEngine;

[System.Serializable]
public class DummyAPI : MonoBehaviour {

	public DummyAPI()
	{
		// Default
	}
	
	public static string GetDummyAPIString( string resourcePath )
	{
		TextAsset asset = (TextAsset)Resources.Load("dummyapi/" + resourcePath );
		return asset.text;
	}

	public static object GetDummyAPIJSonData( string resourcePath )
	{
		string jsonStr = GetDummyAPIString( resourcePath );
		return JSON.JsonDecode( jsonStr );
	}
	

}
