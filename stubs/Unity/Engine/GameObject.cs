// Stands in for the Unity engine: UnityEngine.GameObject, an object in the scene holding a Transform and
// other components, with its name, tag, layer and active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		private bool _activeSelf = true;
		// The active state whose messages (Awake, OnEnable, OnDisable) were last given to the components.
		internal bool _appliedActive;
		private readonly Transform _transform;

		public GameObject(string name)
		{
			this.name = name;
			tag = "Untagged";
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			_appliedActive = true;
			Engine.Register(this);
		}

		/// <summary>
		/// Any string is taken here, unlike Unity, which throws when the tag is not one defined in
		/// the project.
		/// </summary>
		public string tag { get; set; }

		/// <summary>
		/// Any number is stored here, unlike Unity, which only takes layers 0 to 31 and logs an
		/// error for others.
		/// </summary>
		public int layer { get; set; }

		public Transform transform { get { return _transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!_activeSelf)
					return false;
				Transform parent = _transform._parent;
				return parent is null || parent._gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
				return;
			_activeSelf = value;
			ApplyActiveState();
		}

		// Gives Awake/OnEnable or OnDisable to the components of this object and its children whose
		// active state in the hierarchy changed since last time.
		internal void ApplyActiveState()
		{
			bool active = activeInHierarchy;
			if (active != _appliedActive && !_destroyed)
			{
				_appliedActive = active;
				foreach (Component component in _components.ToArray())
				{
					Behaviour behaviour = component as Behaviour;
					if (!(behaviour is null))
					{
						if (active)
							behaviour.Activate();
						else
							behaviour.Deactivate();
					}
				}
			}
			foreach (Transform child in _transform._children.ToArray())
				child._gameObject.ApplyActiveState();
		}

		public Animation animation { get { return GetComponent<Animation>(); } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in _components)
			{
				if (!component._destroyed && type.IsInstanceOfType(component))
					return component;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component component in _components)
			{
				T match = component as T;
				if (!(match is null) && !component._destroyed)
					found.Add(match);
			}
			return found.ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			Component[] found = GetComponentsInChildren(type, false);
			return found.Length > 0 ? found[0] : null;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			Component[] found = GetComponentsInChildren(typeof(T), includeInactive);
			T[] result = new T[found.Length];
			Array.Copy(found, result, found.Length);
			return result;
		}

		private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component component in _components)
			{
				if (!component._destroyed && type.IsInstanceOfType(component))
					found.Add(component);
			}
			foreach (Transform child in _transform._children)
				child._gameObject.CollectInChildren(type, includeInactive, found);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Adds the component and, first, those its [RequireComponent] attributes ask for.
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(require.m_Type0) == null)
					AddComponent(require.m_Type0);
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			AttachComponent(component);
			return component;
		}

		internal void AttachComponent(Component component)
		{
			component._gameObject = this;
			_components.Add(component);
			Behaviour behaviour = component as Behaviour;
			if (!(behaviour is null) && _appliedActive && Engine.Building == 0)
				behaviour.Activate();
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		private bool Broadcast(string methodName, object parameter)
		{
			bool received = Deliver(methodName, parameter);
			foreach (Transform child in _transform._children.ToArray())
				received |= child._gameObject.Broadcast(methodName, parameter);
			return received;
		}

		// Calls the method of that name on each script of an active object; true when one had it.
		private bool Deliver(string methodName, object value)
		{
			if (!activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component component in _components.ToArray())
			{
				if (component is MonoBehaviour && !component._destroyed)
					received |= Engine.CallMessage(component, methodName, value);
			}
			return received;
		}

		// Finds an active object by name, or by a path of names ("UI/UICamera"; "/UI" for a root object).
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			bool fromRoot = name.StartsWith("/");
			foreach (GameObject go in Engine.Objects)
			{
				if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
					continue;
				Transform at = go._transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					at = at._parent;
					match = !(at is null) && at._gameObject.name == parts[i];
				}
				if (match && (!fromRoot || at._parent is null))
					return go;
			}
			return null;
		}

		/// <summary>
		/// A tag that no active object has gives null here even when the tag was never defined,
		/// unlike Unity, which throws for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.Objects)
			{
				if (go.tag == tag && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		internal override void DestroyNow()
		{
			if (_destroyed)
				return;
			foreach (Transform child in _transform._children.ToArray())
				child._gameObject.DestroyNow();
			foreach (Component component in _components.ToArray())
				component.DestroyNow();
			if (!(_transform._parent is null))
				_transform._parent._children.Remove(_transform);
			_destroyed = true;
			Engine.Unregister(this);
		}
	}
}
