// Stands in for the Unity engine: UnityEngine.SystemInfo. Nothing is rendered, so the player has the null graphics device.
namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
		public static bool supportsImageEffects { get { return false; } }
	}
}
