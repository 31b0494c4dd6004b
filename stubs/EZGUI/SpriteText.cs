// Stand-in for EZ GUI's SpriteText, written for this project: holds the string it would display.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string text = "";
	public Color color = new Color(1f, 1f, 1f, 1f);

	public string Text { get { return text; } set { text = value; } }

	public void SetColor(Color c) { color = c; }
}
