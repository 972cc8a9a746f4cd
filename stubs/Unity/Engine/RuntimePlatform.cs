// Stands in for the Unity engine: UnityEngine.RuntimePlatform (the platforms a stand-alone player reports, and the one the game tests for).
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		LinuxPlayer = 13
	}
}
