// Stands in for the Unity engine: UnityEngine.GUISkin (the styles of the immediate-mode GUI).
namespace UnityEngine
{
	public class GUISkin : ScriptableObject
	{
		private GUIStyle _box = new GUIStyle { name = "box" };
		private GUIStyle _textArea = new GUIStyle { name = "textarea" };

		public GUIStyle box { get { return _box; } set { _box = value; } }
		public GUIStyle textArea { get { return _textArea; } set { _textArea = value; } }
	}
}
