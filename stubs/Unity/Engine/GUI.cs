// Stands in for the Unity engine: UnityEngine.GUI. Nothing is drawn; controls hand back the value they were given.
namespace UnityEngine
{
	public class GUI
	{
		private static readonly GUISkin _defaultSkin = new GUISkin();
		private static GUISkin _skin;

		public static Color contentColor { get; set; } = Color.white;

		// Setting null goes back to the built-in skin.
		public static GUISkin skin
		{
			get { return _skin ?? _defaultSkin; }
			set { _skin = value; }
		}

		public static void Box(Rect position, GUIContent content)
		{
			GUILayoutUtility.Drawn.Add(content.text);
		}

		public static string TextArea(Rect position, string text)
		{
			return text;
		}

		public static string TextArea(Rect position, string text, int maxLength, GUIStyle style)
		{
			if (text != null && maxLength >= 0 && text.Length > maxLength)
				return text.Substring(0, maxLength);
			return text;
		}
	}
}
