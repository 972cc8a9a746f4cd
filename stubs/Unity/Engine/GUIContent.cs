// Stands in for the Unity engine: UnityEngine.GUIContent (what an immediate-mode GUI control shows).
namespace UnityEngine
{
	public class GUIContent
	{
		public GUIContent(string text)
		{
			this.text = text;
		}

		public GUIContent(string text, Texture image, string tooltip)
		{
			this.text = text;
			this.image = image;
			this.tooltip = tooltip;
		}

		public string text { get; set; }
		public Texture image { get; set; }
		public string tooltip { get; set; }
	}
}
