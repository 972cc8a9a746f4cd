// Stands in for the Unity engine: UnityEngine.WaitForSeconds, yielded by a coroutine to wait on Time.time.
namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal readonly float Seconds;

		public WaitForSeconds(float seconds)
		{
			Seconds = seconds;
		}
	}
}
