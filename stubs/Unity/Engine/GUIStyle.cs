// Stands in for the Unity engine: UnityEngine.GUIStyle. Nothing is drawn; a style measures text in a fixed-size font.
using System;

namespace UnityEngine
{
	public class GUIStyle
	{
		internal const float CharWidth = 7f;
		internal const float LineHeight = 16f;
		internal const float Padding = 4f;

		public GUIStyle()
		{
			name = string.Empty;
		}

		public string name { get; set; }

		// Width of the longest line and height of all lines, with the padding round them.
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content == null || content.text == null ? string.Empty : content.text).Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = Math.Max(longest, line.Length);
			return new Vector2(longest * CharWidth + 2 * Padding, lines.Length * LineHeight + 2 * Padding);
		}

		public static implicit operator GUIStyle(string styleName)
		{
			return new GUIStyle { name = styleName };
		}
	}
}
