// Stands in for the Unity engine: UnityEngine.Random (int Range excludes max, float Range includes it).
namespace UnityEngine
{
	public sealed class Random
	{
		private static System.Random _random = new System.Random();

		public static float Range(float min, float max)
		{
			return min + (float)_random.NextDouble() * (max - min);
		}

		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return _random.Next(min, max);
		}
	}
}
