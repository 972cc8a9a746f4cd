// Stands in for the Unity engine: UnityEngine.Animation and AnimationState. The states keep what they are
// set to; Play enables the named one and stops the others; nothing moves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		[NonSerialized] private Dictionary<string, AnimationState> _states;

		public AnimationState this[string name]
		{
			get
			{
				if (_states == null)
					_states = new Dictionary<string, AnimationState>();
				AnimationState state;
				if (!_states.TryGetValue(name, out state))
					_states[name] = state = new AnimationState();
				return state;
			}
		}

		public void Play(string animation)
		{
			Stop();
			AnimationState state = this[animation];
			state.enabled = true;
			state.weight = 1f;
		}

		public void Stop()
		{
			if (_states == null)
				return;
			foreach (AnimationState state in _states.Values)
			{
				state.enabled = false;
				state.normalizedTime = 0f;
			}
		}

		// Would pose the object at the states' times; there is nothing to pose.
		public void Sample()
		{
		}
	}

	public sealed class AnimationState
	{
		public bool enabled { get; set; }
		public float normalizedTime { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
	}
}
