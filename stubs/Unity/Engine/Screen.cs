// Stands in for the Unity engine: UnityEngine.Screen. The host sets the size with SetResolution.
namespace UnityEngine
{
	public sealed class Screen
	{
		private static int _width = 1024;
		private static int _height = 768;

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }
		public static bool showCursor { get; set; } = true;
		public static bool fullScreen { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			_width = width;
			_height = height;
			fullScreen = fullscreen;
		}
	}
}
