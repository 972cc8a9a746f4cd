/*
 * Holds a sprite's group, shader and material name settings; its Start and Update do nothing.
 */
using UnityEngine;

public class SpriteDesc : MonoBehaviour
{
    public string group;
    public Shader shader;
    public string materialName = "Default";

    void Start()
    {
    }

    void Update()
    {
    }
}
