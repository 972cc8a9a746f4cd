// Stands in for the Unity engine: UnityEngine.Behaviour, a component that can be enabled and disabled;
// keeps which of Awake, OnEnable and Start its scripts were given.
using System;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		private bool _enabled = true;
		[NonSerialized] internal bool _awoken;
		[NonSerialized] internal bool _started;
		// OnEnable was given and OnDisable not yet: the behaviour gets Update and the other frame messages.
		[NonSerialized] internal bool _running;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				if (!_awoken || _destroyed || !_gameObject._appliedActive)
					return;
				if (value && !_running)
				{
					_running = true;
					Engine.Call(this, "OnEnable");
				}
				else if (!value && _running)
				{
					_running = false;
					Engine.Call(this, "OnDisable");
				}
			}
		}

		// Its object became active in the hierarchy (or it was added to an active one).
		internal void Activate()
		{
			if (!_awoken)
			{
				_awoken = true;
				Engine.Track(this);
				Engine.Call(this, "Awake");
			}
			if (_enabled && !_running && !_destroyed && _gameObject._appliedActive)
			{
				_running = true;
				Engine.Call(this, "OnEnable");
			}
		}

		internal void Deactivate()
		{
			if (_running)
			{
				_running = false;
				Engine.Call(this, "OnDisable");
			}
			Engine.StopCoroutines(this);
		}

		internal override void DestroyNow()
		{
			if (_destroyed)
				return;
			if (_running)
			{
				_running = false;
				Engine.Call(this, "OnDisable");
			}
			if (_awoken)
				Engine.Call(this, "OnDestroy");
			base.DestroyNow();
			Engine.StopCoroutines(this);
		}
	}
}
