// Stands in for the Unity engine: UnityEngine.GUI. Nothing is drawn; controls hand back the value they were given, but a
// text control with the keyboard focus (the one the left mouse button last went down in) takes the typed characters.
namespace UnityEngine
{
	public class GUI
	{
		private static readonly GUISkin _defaultSkin = new GUISkin();
		private static GUISkin _skin;
		private static Vector3? _focus;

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
			return Typed(position, text);
		}

		public static string TextArea(Rect position, string text, int maxLength, GUIStyle style)
		{
			text = Typed(position, text);
			if (text != null && maxLength >= 0 && text.Length > maxLength)
				return text.Substring(0, maxLength);
			return text;
		}

		private static string Typed(Rect position, string text)
		{
			// GUI points are counted from the top left of the screen, the mouse from the bottom left.
			if (Input.GetMouseButtonDown(0))
				_focus = new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f);
			if (_focus == null || !position.Contains(_focus.Value))
				return text;
			return text + Input.inputString;
		}
	}
}
