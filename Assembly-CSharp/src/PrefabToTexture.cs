/*
 * Renders game objects into textures, one per frame. GenerateTexture returns a blank texture at
 * once and queues the object, parked inactive under this transform on the PrefabToTextureRender
 * layer. Each Update takes the oldest entry, activates it, renders Camera into a render texture of
 * the entry's size, copies the pixels into the returned texture and destroys the object, so the
 * texture holds its image only after that Update.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One queued render: target size, destination texture and the object to draw, which is cleared
/// after rendering.
/// </summary>
public class PrefabToTextureEntry
{
    public int width;
    public int height;
    public Texture2D texture;
    public GameObject go;
}

public class PrefabToTexture : MonoBehaviour
{
    public LayerMask Layer;
    public Camera Camera;
    private List<PrefabToTextureEntry> _entries = new List<PrefabToTextureEntry>();
    /// <summary>
    /// Reused while consecutive entries share a size; recreated when the size changes.
    /// </summary>
    private RenderTexture _renderTexture;

    private void Start()
    {
        transform.localPosition = Vector3.zero;
    }

    public Texture2D GenerateTexture(GameObject go, int width, int height)
    {
        PrefabToTextureEntry entry = new PrefabToTextureEntry();
        entry.width = width;
        entry.height = height;
        entry.go = go;
        entry.texture = new Texture2D(width, height);

        entry.go.transform.parent = transform;
        entry.go.transform.localPosition = Vector3.zero;
        // Need to put all items in our prefab on the same layer.
        MoveToLayer(go.transform, LayerMask.NameToLayer("PrefabToTextureRender"));
        // Stays inactive until its turn in Update, so among queued objects only the one being
        // rendered is active.
        go.SetActive(false);

        _entries.Add(entry);
        return entry.texture;
    }

    private void Update()
    {
        if (_entries.Count == 0)
        {
            return;
        }
        PrefabToTextureEntry entry = _entries[0];

        // For example, a 64x64 entry after a 48x48 one releases the old target, creates a 64x64
        // ARGB32 target with a 24-bit depth buffer and points the camera at it.
        if (_renderTexture == null || _renderTexture.width != entry.width || _renderTexture.height != entry.height)
        {
            if (_renderTexture != null)
            {
                _renderTexture.Release();
                _renderTexture = null;
            }
            _renderTexture = new RenderTexture(entry.width, entry.height, 24, RenderTextureFormat.ARGB32);
            Camera.targetTexture = _renderTexture;
            _renderTexture.Create();
        }

        entry.go.SetActive(true);
        Shader.SetGlobalColor("_SkyColor", Color.clear);
        Camera.Render();
        // ReadPixels copies from the active render texture, so the target is made active before
        // the copy and reset afterwards; Apply(true) uploads the pixels and rebuilds the mipmaps.
        RenderTexture.active = _renderTexture;
        entry.texture.ReadPixels(new Rect(0, 0, entry.width, entry.height), 0, 0);
        entry.texture.Apply(true);
        RenderTexture.active = null;

        // The object passed to GenerateTexture is destroyed here, so callers must not keep using
        // it.
        Destroy(entry.go);
        entry.go = null;
        _entries.RemoveAt(0);
    }

    /// <summary>
    /// Sets the layer on the root and, recursively, on every descendant.
    /// </summary>
    private static void MoveToLayer(Transform root, int layer)
    {
        root.gameObject.layer = layer;
        foreach (Transform child in root)
        {
            MoveToLayer(child, layer);
        }
    }
}
