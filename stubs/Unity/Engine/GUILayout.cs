// Stands in for the Unity engine: UnityEngine.GUILayout. Nothing is drawn. Controls are placed (see GUILayoutUtility);
// a left click at a control's place (see GUI) presses a button, flips a toggle or selects a grid's cell, and gives a text
// field the keyboard focus: it takes the typed characters.
namespace UnityEngine
{
	public class GUILayout
	{
		private const float ToggleWidth = 16f;

		private static readonly GUIStyle _label = "label";
		private static readonly GUIStyle _button = "button";
		private static readonly GUIStyle _toggle = "toggle";
		private static readonly GUIStyle _textField = "textfield";

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, width); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(GUILayoutOption.Kind.MinWidth, minWidth); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(GUILayoutOption.Kind.MaxWidth, maxWidth); }
		public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(GUILayoutOption.Kind.MaxHeight, maxHeight); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(GUILayoutOption.Kind.ExpandWidth, expand ? 1f : 0f); }

		public static void BeginArea(Rect screenRect) { GUILayoutUtility.BeginArea(screenRect); }
		public static void EndArea() { GUILayoutUtility.EndGroup(); }

		public static void BeginHorizontal(params GUILayoutOption[] options) { GUILayoutUtility.BeginGroup(true, null, options); }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { GUILayoutUtility.BeginGroup(true, style, options); }
		public static void EndHorizontal() { GUILayoutUtility.EndGroup(); }

		public static void BeginVertical(params GUILayoutOption[] options) { GUILayoutUtility.BeginGroup(false, null, options); }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { GUILayoutUtility.BeginGroup(false, style, options); }
		public static void EndVertical() { GUILayoutUtility.EndGroup(); }

		/// <summary>
		/// The scroll position comes back unchanged because nothing scrolls in this stub; Unity
		/// returns the position the user scrolled to.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			GUILayoutUtility.BeginGroup(false, null, options);
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style)
		{
			GUILayoutUtility.BeginGroup(false, style, null);
			return scrollPosition;
		}

		public static void EndScrollView() { GUILayoutUtility.EndGroup(); }

		public static void Space(float pixels) { GUILayoutUtility.Space(pixels); }

		/// <summary>
		/// The body is empty here, unlike Unity, where a flexible space stretches to take the room
		/// left in its group, so the controls after it are not pushed along.
		/// </summary>
		public static void FlexibleSpace()
		{
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
			Place(_label, text, 0f, options);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return GUI.Clicked(Place(_button, text, 0f, options));
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			if (GUI.Clicked(Place(_toggle, text, ToggleWidth, options)))
				value = !value;
			GUILayoutUtility.Drawn[GUILayoutUtility.Drawn.Count - 1] = (value ? "[x] " : "[ ] ") + text;
			return value;
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return GUI.Typed(Place(_textField, text, 0f, options), text);
		}

		public static string TextArea(string text, params GUILayoutOption[] options)
		{
			return GUI.Typed(Place(_textField, text, 0f, options), text);
		}

		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
		{
			GUIContent[] contents = new GUIContent[texts.Length];
			for (int i = 0; i < texts.Length; i++)
				contents[i] = new GUIContent(texts[i]);
			return SelectionGrid(selected, contents, xCount, options);
		}

		// One cell per content, xCount to a row, each cell as big as the biggest content (the grid's width shared out).
		public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, params GUILayoutOption[] options)
		{
			Vector2 cell = Vector2.zero;
			foreach (GUIContent content in contents)
			{
				Vector2 size = _button.CalcSize(content);
				cell.x = Mathf.Max(cell.x, size.x);
				cell.y = Mathf.Max(cell.y, size.y);
			}
			int columns = Mathf.Max(1, xCount);
			int rows = (contents.Length + columns - 1) / columns;
			Rect position = GUILayoutUtility.Reserve(Mathf.Min(columns, contents.Length) * cell.x, rows * cell.y, options);
			cell = new Vector2(position.width / Mathf.Min(columns, contents.Length), position.height / rows);
			for (int i = 0; i < contents.Length; i++)
			{
				Rect place = new Rect(position.x + i % columns * cell.x, position.y + i / columns * cell.y, cell.x, cell.y);
				GUILayoutUtility.Draw(contents[i].text, place);
				if (GUI.Clicked(place))
					selected = i;
			}
			return selected;
		}

		private static Rect Place(GUIStyle style, string text, float extraWidth, GUILayoutOption[] options)
		{
			Vector2 size = style.CalcSize(new GUIContent(text));
			Rect position = GUILayoutUtility.Reserve(size.x + extraWidth, size.y, options);
			GUILayoutUtility.Draw(text, position);
			return position;
		}
	}
}
