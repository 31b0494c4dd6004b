// Stand-in for Unity's UnityEngine (GUI, GUILayout), written for this project.
// Nothing is drawn; a button returns true once when the host queued a click on its label
// (Engine.QueueClick), a text field returns text the host queued (Engine.QueueText).
namespace UnityEngine
{
	public static class GUI
	{
		public static Color backgroundColor { get; set; } = Color.white;
		public static bool Button(Rect position, string text) { return Engine.TakeClick(text); }
		public static void Box(Rect position, string text) { }
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static bool Button(string text, params GUILayoutOption[] options) { return Engine.TakeClick(text); }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static string TextField(string text, params GUILayoutOption[] options) { return Engine.TakeText(text); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return Engine.TakeText(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return Engine.TakeClick(text) ? !value : value; }
		public static void Space(float pixels) { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(minHeight); }
	}
}
