// Stands in for the Unity engine: UnityEngine.ScriptableObject, the base of the game's data assets.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}
}
