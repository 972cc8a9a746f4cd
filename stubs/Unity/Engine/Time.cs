// Stands in for the Unity engine: UnityEngine.Time. The frame loop advances it with Time.NextFrame once a frame.
namespace UnityEngine
{
	public sealed class Time
	{
		private static float _time;
		private static float _deltaTime;

		public static float time { get { return _time; } }
		public static float deltaTime { get { return _deltaTime; } }

		// When above zero, each frame lasts 1/captureFramerate seconds whatever time really passed.
		public static int captureFramerate { get; set; }

		// Feed: starts the next frame, realDeltaTime seconds after the last; also starts the frame's input and GUI layout.
		public static void NextFrame(float realDeltaTime)
		{
			_deltaTime = captureFramerate > 0 ? 1f / captureFramerate : realDeltaTime;
			_time += _deltaTime;
			Input.NextFrame();
			GUILayoutUtility.BeginGUI();
		}
	}
}
