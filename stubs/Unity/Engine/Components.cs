// Stands in for the Unity engine's components that only need to be there: AudioListener, GUILayer and
// ParticleSystem (which emits nothing).
namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
	}

	public sealed class GUILayer : Behaviour
	{
	}

	public sealed class ParticleSystem : Component
	{
		// Nothing is emitted, so no particle is alive.
		public int particleCount { get { return 0; } }
	}
}
