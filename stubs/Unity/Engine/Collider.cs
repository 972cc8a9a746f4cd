// Stands in for the Unity engine: UnityEngine.Collider and BoxCollider. Physics.Raycast hits the enabled box
// colliders of active objects.
namespace UnityEngine
{
	public class Collider : Component
	{
		private bool _enabled = true;

		public bool enabled { get { return _enabled; } set { _enabled = value; } }

		public bool isTrigger { get; set; }
	}

	public sealed class BoxCollider : Collider
	{
		private Vector3 _center = Vector3.zero;
		private Vector3 _size = Vector3.one;

		public Vector3 center { get { return _center; } set { _center = value; } }

		public Vector3 size { get { return _size; } set { _size = value; } }

		// Half the size.
		public Vector3 extents { get { return _size * 0.5f; } set { _size = value * 2f; } }
	}
}
