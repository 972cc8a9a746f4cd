// Stands in for the Unity engine: UnityEngine.Event and EventType. Event.current is the GUI event of this frame:
// a KeyDown for a key pressed this frame, else a Repaint. A key event carries no character (typed characters reach the
// text controls through Input.inputString); a control that uses the event leaves it Used for the controls after it.
namespace UnityEngine
{
	public enum EventType
	{
		KeyDown = 4,
		Repaint = 7,
		Used = 12
	}

	public sealed class Event
	{
		private static Event _current = new Event(EventType.Repaint, KeyCode.None);

		internal Event(EventType type, KeyCode keyCode)
		{
			this.type = type;
			this.keyCode = keyCode;
		}

		public static Event current
		{
			get { return _current; }
			internal set { _current = value; }
		}

		public EventType type { get; private set; }
		public KeyCode keyCode { get; private set; }
		public char character { get { return '\0'; } }

		public void Use()
		{
			type = EventType.Used;
		}
	}
}
