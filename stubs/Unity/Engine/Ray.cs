// Stands in for the Unity engine: UnityEngine.Ray (an origin and a unit direction).
namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 _origin;
		private Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			_origin = origin;
			float length = direction.magnitude;
			_direction = length > 1E-05f ? direction / length : Vector3.zero;
		}

		public Vector3 origin { get { return _origin; } }
		public Vector3 direction { get { return _direction; } }
	}
}
