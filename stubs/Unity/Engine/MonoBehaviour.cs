// Stands in for the Unity engine: UnityEngine.MonoBehaviour, the base of the game's scripts: the frame
// loop (Engine) gives them their messages by name; Invoke and coroutines are kept here and stepped there.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal readonly List<Engine.Invocation> _invocations = new List<Engine.Invocation>();
		[NonSerialized] internal readonly List<Engine.Routine> _routines = new List<Engine.Routine>();

		public static void print(object message)
		{
			Debug.Log(message);
		}

		// Calls the method of that name on this script after the given seconds.
		public void Invoke(string methodName, float time)
		{
			_invocations.Add(new Engine.Invocation(methodName, Time.time + time));
		}

		public bool IsInvoking(string methodName)
		{
			foreach (Engine.Invocation invocation in _invocations)
			{
				if (invocation.MethodName == methodName)
					return true;
			}
			return false;
		}

		// Runs the routine up to its first yield now, then a step each frame until it ends.
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Routine started = new Engine.Routine(routine);
			_routines.Add(started);
			Engine.Step(this, started);
		}

		public void StopAllCoroutines()
		{
			_routines.Clear();
		}
	}
}
