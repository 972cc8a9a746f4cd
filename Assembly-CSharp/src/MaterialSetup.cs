/*
 * Runs EnsureCorrectMaterial on start and on every frame, in edit mode as well as in play mode
 * because of ExecuteInEditMode, on an object that Unity requires to carry a MeshRenderer.
 */
using UnityEngine;

[RequireComponent(typeof (MeshRenderer))]
[ExecuteInEditMode]
public class MaterialSetup : MonoBehaviour
{
    public string MaterialGroup = "Default";
    public string MaterialName = "Default";
    public Shader Shader;

    private string _currMaterialName;
    private Shader _currShader;

    private void Start()
    {
        EnsureCorrectMaterial();
    }

    private void Update()
    {
        EnsureCorrectMaterial();
    }

    private void EnsureCorrectMaterial()
    {
    }
}
