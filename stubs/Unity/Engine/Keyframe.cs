// Stands in for the Unity engine: UnityEngine.Keyframe (one key of an AnimationCurve).
namespace UnityEngine
{
	public struct Keyframe
	{
		private float _time;
		private float _value;
		private float _inTangent;
		private float _outTangent;

		public Keyframe(float time, float value)
		{
			_time = time;
			_value = value;
			_inTangent = 0f;
			_outTangent = 0f;
		}

		public float time { get { return _time; } }
		public float value { get { return _value; } }
		public float inTangent { get { return _inTangent; } set { _inTangent = value; } }
		public float outTangent { get { return _outTangent; } set { _outTangent = value; } }
	}
}
