// Stands in for the Unity engine: UnityEngine.GUILayoutUtility and GUILayoutOption. Nothing is drawn, but GUILayout
// controls are still placed one after another (down a vertical group, across a horizontal one), each sized to its text,
// so GetLastRect tells where the last control or group went, and a click at a control's place reaches it (see GUI).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal enum Kind
		{
			Width,
			MinWidth,
			MaxWidth,
			MaxHeight,
			ExpandWidth
		}

		internal readonly Kind kind;
		internal readonly float value;

		internal GUILayoutOption(Kind kind, float value)
		{
			this.kind = kind;
			this.value = value;
		}
	}

	public class GUILayoutUtility
	{
		private const float Spacing = 4f;

		private class Group
		{
			public bool horizontal;
			public bool placedInParent;
			public float padding;
			public GUILayoutOption[] options;
			public float x;
			public float y;
			public float cursorX;
			public float cursorY;
			public float right;
			public float bottom;
		}

		// The texts the OnGUI calls of the last frame showed, in order (what a person would read on the screen), and where
		// each was shown (GUI points, from the top left of the screen).
		public static readonly List<string> Drawn = new List<string>();
		public static readonly List<Rect> DrawnAt = new List<Rect>();

		private static readonly Stack<Group> _groups = new Stack<Group>();
		private static Rect _lastRect;

		public static Rect GetLastRect()
		{
			return _lastRect;
		}

		// Each OnGUI lays out from the top left of the screen again.
		internal static void BeginGUI()
		{
			_groups.Clear();
			_groups.Push(NewGroup(false, 0f, 0f, 0f, null, false));
		}

		// A control drawn with no text (null) shows none.
		internal static void Draw(string text, Rect position)
		{
			Drawn.Add(text ?? string.Empty);
			DrawnAt.Add(position);
		}

		internal static Rect Reserve(float width, float height, GUILayoutOption[] options)
		{
			if (_groups.Count == 0)
				BeginGUI();
			if (options != null)
			{
				foreach (GUILayoutOption option in options)
				{
					switch (option.kind)
					{
						case GUILayoutOption.Kind.Width: width = option.value; break;
						case GUILayoutOption.Kind.MinWidth: width = Mathf.Max(width, option.value); break;
						case GUILayoutOption.Kind.MaxWidth: width = Mathf.Min(width, option.value); break;
						case GUILayoutOption.Kind.MaxHeight: height = Mathf.Min(height, option.value); break;
						// ExpandWidth: a control keeps the width of its text here.
					}
				}
			}
			Group group = _groups.Peek();
			Rect rect = new Rect(group.cursorX, group.cursorY, width, height);
			if (group.horizontal)
				group.cursorX += width + Spacing;
			else
				group.cursorY += height + Spacing;
			group.right = Mathf.Max(group.right, rect.xMax);
			group.bottom = Mathf.Max(group.bottom, rect.yMax);
			_lastRect = rect;
			return rect;
		}

		internal static void Space(float pixels)
		{
			if (_groups.Count == 0)
				BeginGUI();
			Group group = _groups.Peek();
			if (group.horizontal)
				group.cursorX += pixels;
			else
				group.cursorY += pixels;
		}

		// A group inside the current one; with a style it gets a padded frame.
		internal static void BeginGroup(bool horizontal, GUIStyle style, GUILayoutOption[] options)
		{
			if (_groups.Count == 0)
				BeginGUI();
			Group parent = _groups.Peek();
			_groups.Push(NewGroup(horizontal, parent.cursorX, parent.cursorY, style == null ? 0f : GUIStyle.Padding, options, true));
		}

		// An area at a fixed place on the screen; it takes no room in the group around it.
		internal static void BeginArea(Rect screenRect)
		{
			if (_groups.Count == 0)
				BeginGUI();
			_groups.Push(NewGroup(false, screenRect.x, screenRect.y, 0f, null, false));
		}

		internal static void EndGroup()
		{
			if (_groups.Count <= 1)
				return;
			Group group = _groups.Pop();
			float width = Mathf.Max(0f, group.right - group.x) + group.padding;
			float height = Mathf.Max(0f, group.bottom - group.y) + group.padding;
			if (group.placedInParent)
				Reserve(width, height, group.options);
		}

		private static Group NewGroup(bool horizontal, float x, float y, float padding, GUILayoutOption[] options, bool placedInParent)
		{
			return new Group
			{
				horizontal = horizontal,
				placedInParent = placedInParent,
				padding = padding,
				options = options,
				x = x,
				y = y,
				cursorX = x + padding,
				cursorY = y + padding,
				right = x + padding,
				bottom = y + padding
			};
		}
	}
}
