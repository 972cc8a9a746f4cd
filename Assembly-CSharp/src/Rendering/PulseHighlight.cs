/*
 * Pulses a grey tint on every object in a GameObject's hierarchy while it is highlighted, then
 * restores it. Each PulseHighlightEntry swaps the shader on the first material of one
 * MeshRenderer, remembers the old shader and drives the colour each frame. SetActive(true) records
 * the start time and rebuilds entries for the whole hierarchy; SetActive(false) or disabling the
 * component restores every saved shader and empties the list.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public class PulseHighlightEntry {
    private readonly GameObject _gameObject;
    private Shader _savedShader;
    private Material _material;

    public PulseHighlightEntry(GameObject gameObject, Shader newShader) {
        _gameObject = gameObject;
        SetShader(_gameObject, newShader);
    }

    public void Clear() {
        ClearShader();
    }

    public void Update(float timeBecameActive) {
        if (_material == null)
            return;

        // Sine at 4 rad/s shifted by -π/2, rescaled to 0..1 and then to 0.2..0.8, repeating every
        // 2π/4 ≈ 1.57 s. At 0 s sin = -1 gives 0.2, and at about 0.785 s sin = 1 gives 0.8.
        float t = Mathf.Sin((4.0f * (Time.time - timeBecameActive)) - (Mathf.PI / 2.0f));
        t = (1 + t) / 2;
        t = (t * 0.6f) + 0.2f; // range that we pulse between

        _material.color = new Color(t, t, t);
    }

    /// <summary>
    /// Only the first material is changed. A null shader, a missing MeshRenderer or no materials
    /// leave the entry inert.
    /// </summary>
    private void SetShader(GameObject gameObject, Shader newShader) {
        if (newShader == null)
            return;

        var meshRenderer = gameObject.GetComponent<MeshRenderer>();
        if (meshRenderer == null)
            return;

        if (meshRenderer.materials.Length == 0)
            return;

        _material = meshRenderer.materials[0];
        _savedShader = _material.shader;
        _material.shader = newShader;
    }

    /// <summary>
    /// Restores the saved shader and a white colour, then forgets both, so a second call does
    /// nothing.
    /// </summary>
    private void ClearShader() {
        if (_material == null)
            return;

        if (_savedShader == null)
            return;

        _material.color = Color.white;
        _material.shader = _savedShader;
        _savedShader = null;
        _material = null;
    }
}

public class PulseHighlight : MonoBehaviour {
    [UsedImplicitly]
    public Shader Shader;

    /// <summary>
    /// Update does nothing while this is 0, that is until the first activation.
    /// </summary>
    private float _timeBecameActive;
    private bool _isActive;
    private readonly List<PulseHighlightEntry> _entries = new List<PulseHighlightEntry>();

    /// <summary>
    /// Adds an entry for the root and every descendant. Objects without a MeshRenderer get entries
    /// that do nothing.
    /// </summary>
    private void RecurseAddGOs(Transform tf) {
        _entries.Add(new PulseHighlightEntry(tf.gameObject, Shader));

        int childCount = tf.GetChildCount();
        for (int i = 0; i < childCount; ++i) {
            Transform child = tf.GetChild(i);
            RecurseAddGOs(child);
        }
    }

    [UsedImplicitly]
    private void Start() {
    }

    [UsedImplicitly]
    private void Update() {
        if (_timeBecameActive <= 0.0f)
            return;

        foreach (PulseHighlightEntry entry in _entries)
            entry.Update(_timeBecameActive);
    }

    [UsedImplicitly]
    private void OnDisable() {
        ClearEntries();
    }

    private void ClearEntries() {
        foreach (PulseHighlightEntry entry in _entries)
            entry.Clear();

        _entries.Clear();
    }

    private void BuildEntries() {
        RecurseAddGOs(transform);
    }

    /// <summary>
    /// Repeated calls with the same value are ignored. Activation clears old entries first, so
    /// earlier shader swaps are undone before new ones are made.
    /// </summary>
    public void SetActive(bool onoff) {
        if (_isActive == onoff)
            return;

        _isActive = onoff;

        if (_isActive) {
            _timeBecameActive = Time.time;// start it
            ClearEntries();
            BuildEntries();
        }
        else {
            ClearEntries();
        }
    }
}
