using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

// A world object prefab that builds its own large icon (WOPrefabContainer.GetWOIconGameObject) instead of the default one.
public abstract class IconSetup : MonoBehaviour
{
    [UsedImplicitly]
    public int Width;
    [UsedImplicitly]
    public int Height;

    public abstract GameObject SetupForIconUse(WODesc desc, int maxWidth, int maxHeight, bool includeMouseover);

    protected static void MoveToLayer(Transform root, int layer)
    {
        root.gameObject.layer = layer;
        foreach (Transform child in root)
            MoveToLayer(child, layer);
    }
}
