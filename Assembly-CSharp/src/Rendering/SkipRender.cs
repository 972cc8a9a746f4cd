/*
 * Removes the assigned MeshRenderer component on Awake, so that mesh is never drawn.
 */
using JetBrains.Annotations;
using UnityEngine;

public class SkipRender : MonoBehaviour {
    [UsedImplicitly]
    public MeshRenderer MeshRenderer;

    [UsedImplicitly]
    private void Awake() {
        Destroy(MeshRenderer);
        MeshRenderer = null;
    }
}
