// Stands in for the Unity engine: UnityEngine.GUI. Nothing is drawn. A left click reaches the control the button went down
// and up in (GUILayout's: a button returns true, a toggle flips, a grid cell is selected); a text control with the keyboard
// focus (the one the left mouse button last went down in, GUILayout's too) takes the typed characters (a backspace
// takes one back).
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
			GUILayoutUtility.Draw(content.text, position);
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

		internal static string Typed(Rect position, string text)
		{
			if (!Focused(position))
				return text;
			// A backspace ('\b', as Unity's inputString has it) takes back the character before it.
			text = text ?? string.Empty;
			foreach (char typed in Input.inputString)
				text = typed == '\b' ? text.Substring(0, System.Math.Max(0, text.Length - 1)) : text + typed;
			return text;
		}

		// A left click on the control: the button goes up over it this frame, having gone down in it.
		internal static bool Clicked(Rect position)
		{
			return Focused(position) && Input.GetMouseButtonUp(0) && position.Contains(MousePoint());
		}

		// Whether the left mouse button last went down in the control. The focus stays with the control while its text (and
		// so its width) changes: after the click it is held at the control's top left.
		private static bool Focused(Rect position)
		{
			if (Input.GetMouseButtonDown(0))
				_focus = MousePoint();
			else if (_focus != null && position.Contains(_focus.Value))
				_focus = new Vector3(position.x + 1f, position.y + 1f, 0f);
			return _focus != null && position.Contains(_focus.Value);
		}

		// GUI points are counted from the top left of the screen, the mouse from the bottom left.
		private static Vector3 MousePoint()
		{
			return new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0f);
		}
	}
}
