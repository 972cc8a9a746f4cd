// Stands in for the Unity engine: UnityEngine.Object, the base of everything the engine keeps (objects,
// components, assets). A destroyed object compares equal to null, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool _destroyed;
		[NonSerialized] internal bool _destroyQueued;
		[NonSerialized] private string _name = "";

		public virtual string name { get { return _name; } set { _name = value ?? ""; } }

		public HideFlags hideFlags { get; set; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a._destroyed;
			bool bNull = b is null || b._destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object exists)
		{
			return !(exists is null) && !exists._destroyed;
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		// Removes the object at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (obj is null || obj._destroyed)
				return;
			Engine.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj is null || obj._destroyed)
				return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			_destroyed = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy)
					continue;
				Component found = go.GetComponent(type);
				if (found != null)
					return found;
			}
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.Objects)
			{
				if (go.activeInHierarchy)
					found.AddRange(go.GetComponents<Component>().Where(type.IsInstanceOfType));
			}
			return found.ToArray();
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, position, rotation);
		}

		// Unity's own copy of an engine object that is not a GameObject or a component (a Material, ...).
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy._destroyQueued = false;
			return copy;
		}
	}
}
