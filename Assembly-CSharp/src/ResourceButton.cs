using UnityEngine;

// Sits on a resource (building) button of the resources panel: the key of the world object it places.
public class ResourceButton : MonoBehaviour
{
    public string resource;
}
