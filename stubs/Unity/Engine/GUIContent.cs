// Stands in for the Unity engine: UnityEngine.GUIContent (what an immediate-mode GUI control shows).
namespace UnityEngine
{
	public class GUIContent
	{
		public GUIContent(string text)
		{
			this.text = text;
		}

		public string text { get; set; }
	}
}
