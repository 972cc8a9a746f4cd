// Stands in for the Unity engine: UnityEngine.Transform, an object's place in the hierarchy and in the
// world (local position, rotation and scale under its parent).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
		private Vector3 _localPosition = Vector3.zero;
		private Quaternion _localRotation = Quaternion.identity;
		private Vector3 _localScale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }

		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 position
		{
			get { return _parent is null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent is null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent is null ? value : Inverse(_parent.rotation) * value; }
		}

		/// <summary>
		/// lossyScale is internal here, while it is public in Unity.
		/// </summary>
		internal Vector3 lossyScale
		{
			get
			{
				if (_parent is null)
					return _localScale;
				Vector3 scale = _parent.lossyScale;
				scale.Scale(_localScale);
				return scale;
			}
		}

		// Setting the parent keeps the object where it is in the world, as Unity does.
		public Transform parent
		{
			get { return _parent; }
			set
			{
				if (ReferenceEquals(_parent, value))
					return;
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = lossyScale;
				if (!(_parent is null))
					_parent._children.Remove(this);
				_parent = value;
				if (!(value is null))
				{
					value._children.Add(this);
					Vector3 parentScale = value.lossyScale;
					_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
				}
				else
					_localScale = worldScale;
				position = worldPosition;
				rotation = worldRotation;
				_gameObject.ApplyActiveState();
			}
		}

		internal Vector3 TransformPoint(Vector3 point)
		{
			point.Scale(_localScale);
			Vector3 inParent = _localRotation * point + _localPosition;
			return _parent is null ? inParent : _parent.TransformPoint(inParent);
		}

		internal Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 inParent = _parent is null ? point : _parent.InverseTransformPoint(point);
			Vector3 local = Inverse(_localRotation) * (inParent - _localPosition);
			return new Vector3(Divide(local.x, _localScale.x), Divide(local.y, _localScale.y), Divide(local.z, _localScale.z));
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			_localRotation = _localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public int GetChildCount()
		{
			return _children.Count;
		}

		public Transform GetChild(int index)
		{
			return _children[index];
		}

		// Finds a child by name or by a path of names below this one ("Panel/Button").
		public Transform Find(string name)
		{
			Transform at = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in at._children)
				{
					if (child._gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if (next is null)
					return null;
				at = next;
			}
			return at;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return _children.ToArray().GetEnumerator();
		}

		private static Quaternion Inverse(Quaternion rotation)
		{
			return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
		}

		private static float Divide(float value, float by)
		{
			return by == 0f ? 0f : value / by;
		}

		internal override void DestroyNow()
		{
			_destroyed = true;
		}
	}
}
