// Stands in for the Unity engine: UnityEngine.Physics and RaycastHit. A ray hits the box colliders of the
// scene, each taken as an axis-aligned box in the world.
using System;

namespace UnityEngine
{
	public struct RaycastHit
	{
		private Collider _collider;

		internal RaycastHit(Collider collider)
		{
			_collider = collider;
		}

		public Collider collider { get { return _collider; } }
	}

	public sealed class Physics
	{
		// The nearest enabled box collider, on a layer in layerMask, that the ray meets within distance.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float nearest = distance;
			bool hit = false;
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
					continue;
				foreach (BoxCollider box in go.GetComponents<BoxCollider>())
				{
					float along;
					if (box.enabled && Meets(ray, box, out along) && along <= nearest)
					{
						nearest = along;
						hitInfo = new RaycastHit(box);
						hit = true;
					}
				}
			}
			return hit;
		}

		// Slab test of the ray against the box's world-space bounds; along is the distance to the entry point.
		private static bool Meets(Ray ray, BoxCollider box, out float along)
		{
			Transform transform = box.transform;
			Vector3 center = transform.TransformPoint(box.center);
			Vector3 half = box.extents;
			half.Scale(transform.lossyScale);
			float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] middle = { center.x, center.y, center.z };
			float[] extent = { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
			float enter = 0f;
			float leave = float.MaxValue;
			for (int axis = 0; axis < 3; axis++)
			{
				float low = middle[axis] - extent[axis] - origin[axis];
				float high = middle[axis] + extent[axis] - origin[axis];
				if (Math.Abs(direction[axis]) < 1E-08f)
				{
					if (low > 0f || high < 0f)
					{
						along = 0f;
						return false;
					}
					continue;
				}
				float first = low / direction[axis];
				float second = high / direction[axis];
				enter = Math.Max(enter, Math.Min(first, second));
				leave = Math.Min(leave, Math.Max(first, second));
			}
			along = enter;
			return enter <= leave;
		}
	}
}
