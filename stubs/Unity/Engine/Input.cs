// Stands in for the Unity engine: UnityEngine.Input. The host feeds keys, mouse buttons and the mouse position;
// a press or release shows as GetKeyDown/GetKeyUp (GetMouseButtonDown/Up) for the one frame that follows it, and
// typed characters (and a backspace pressed) as inputString.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		private static readonly HashSet<KeyCode> _keysHeld = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _keysPressed = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _keysReleased = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();
		private static readonly bool[] _buttonsHeld = new bool[3];
		private static readonly bool[] _buttonsPressed = new bool[3];
		private static readonly bool[] _buttonsReleased = new bool[3];
		private static readonly bool[] _buttonsDown = new bool[3];
		private static readonly bool[] _buttonsUp = new bool[3];
		private static string _typed = string.Empty;

		public static Vector3 mousePosition { get; private set; }

		// The characters typed since the frame before.
		public static string inputString { get; private set; } = string.Empty;

		public static bool GetKey(KeyCode key)
		{
			return _keysHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return _keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return _keysUp.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return _buttonsHeld[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return _buttonsDown[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return _buttonsUp[button];
		}

		// Feed: a key goes down (true) or up (false).
		public static void SetKey(KeyCode key, bool down)
		{
			if (down == _keysHeld.Contains(key))
				return;
			if (down)
			{
				_keysHeld.Add(key);
				_keysPressed.Add(key);
				// As in Unity, a backspace shows in inputString ('\b').
				if (key == KeyCode.Backspace)
					_typed += "\b";
			}
			else
			{
				_keysHeld.Remove(key);
				_keysReleased.Add(key);
			}
		}

		// Feed: mouse button 0 (left), 1 (right) or 2 (middle) goes down (true) or up (false).
		public static void SetMouseButton(int button, bool down)
		{
			if (down == _buttonsHeld[button])
				return;
			_buttonsHeld[button] = down;
			if (down)
				_buttonsPressed[button] = true;
			else
				_buttonsReleased[button] = true;
		}

		// Feed: the mouse position in pixels, from the bottom left of the screen.
		public static void SetMousePosition(float x, float y)
		{
			mousePosition = new Vector3(x, y, 0f);
		}

		// Feed: characters typed on the keyboard.
		public static void Type(string text)
		{
			_typed += text;
		}

		// Called by Time.NextFrame: what was fed since the last frame becomes this frame's edges.
		internal static void NextFrame()
		{
			KeyCode firstPressed = KeyCode.None;
			foreach (KeyCode key in _keysPressed)
			{
				firstPressed = key;
				break;
			}
			_keysDown.Clear();
			_keysDown.UnionWith(_keysPressed);
			_keysPressed.Clear();
			_keysUp.Clear();
			_keysUp.UnionWith(_keysReleased);
			_keysReleased.Clear();
			inputString = _typed;
			_typed = string.Empty;
			for (int i = 0; i < _buttonsHeld.Length; i++)
			{
				_buttonsDown[i] = _buttonsPressed[i];
				_buttonsUp[i] = _buttonsReleased[i];
				_buttonsPressed[i] = false;
				_buttonsReleased[i] = false;
			}
			Event.current = firstPressed != KeyCode.None ? new Event(EventType.KeyDown, firstPressed) : new Event(EventType.Repaint, KeyCode.None);
		}
	}
}
