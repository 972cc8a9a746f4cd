// Stands in for the Unity engine: UnityEngine.TextAsset, a text file shipped with the game.
namespace UnityEngine
{
	public sealed class TextAsset : Object
	{
		// Made by the host from a file's text, as Unity loads it from the build.
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; private set; }
	}
}
