/*
 * Stores two editor tick-count overrides; each setter increments ChangeMark only when the value
 * actually changes, so callers can spot edits by comparing the counter.
 */
namespace LanleVo.Simulation
{
	public class EditorConfigOverrides
	{
		private int _numTicksInNightCycle;
		private int _numTicksInMoveCycle;
		public int ChangeMark;

		public int NumTicksInNightCycle
		{
			get { return _numTicksInNightCycle; }
			set
			{
				if (_numTicksInNightCycle != value)
				{
					_numTicksInNightCycle = value;
					ChangeMark++;
				}
			}
		}

		public int NumTicksInMoveCycle
		{
			get { return _numTicksInMoveCycle; }
			set
			{
				if (_numTicksInMoveCycle != value)
				{
					_numTicksInMoveCycle = value;
					ChangeMark++;
				}
			}
		}

		public void Save(Serializer serializer)
		{
			serializer.Add(NumTicksInMoveCycle);
			serializer.Add(NumTicksInNightCycle);
		}

		public void Load(Serializer serializer)
		{
			// Reads in the order Save writes (move, then night) and sets the fields directly, so
			// loading leaves ChangeMark unchanged.
			_numTicksInMoveCycle = serializer.GetInt();
			_numTicksInNightCycle = serializer.GetInt();
		}
	}
}
