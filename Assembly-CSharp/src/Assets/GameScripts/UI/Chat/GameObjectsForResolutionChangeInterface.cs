using UnityEngine;

// A window layout whose objects are given render cameras again when the screen resolution changes.
public interface GameObjectsForResolutionChangeInterface
{
	GameObject[] GetGameObjectsForResolutionChange();
}
