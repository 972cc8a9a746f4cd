/*
 * Temporarily highlights a set of game objects and puts them back afterwards.
 * RenderHighlight.Setup creates one RenderHighlightEntry per object. Each entry records the
 * object's parent and local z, optionally moves the object next to an anchor, swaps the shader on
 * its first mesh material and hooks a value-changed delegate onto its child UIButtons. Update,
 * called each frame, pulses every highlighted material's grey level from one shared start time,
 * and Clear reverses each entry before emptying the list.
 */
using System.Collections.Generic;
using UnityEngine;

// A Description of how to Highlight Parts of UI
// Different from Tree in that this has a short lifespan, and applies to Gameworld stuff
public class RenderHighlightEntry
{
    private readonly GameObject _gameObject;
    private readonly Transform _savedParent;
    /// <summary>
    /// Parent and local z are captured before any reparenting, so Clear can put the object back; x
    /// and y are left alone in both directions.
    /// </summary>
    private readonly float _savedZ;

    private Shader _savedShader;
    private Material _material;

    private EZValueChangedDelegate _valueChangedDelegate;

    public RenderHighlightEntry(GameObject gameObject, Shader newShader, Transform anchor, EZValueChangedDelegate valueChangedDelegate)
    {
        _gameObject = gameObject;
        _savedZ = _gameObject.transform.localPosition.z;

        _savedParent = _gameObject.transform.parent;

        SetValueChangedDelegate(valueChangedDelegate);

        if (anchor != null)
        {
            // Reparenting to the anchor's parent puts the object in the anchor's local space, so
            // copying the anchor's local z puts it at the anchor's depth.
            _gameObject.transform.parent = anchor.parent;
            _gameObject.transform.localPosition = new Vector3(_gameObject.transform.localPosition.x,
                                                             _gameObject.transform.localPosition.y,
                                                             anchor.localPosition.z);
        }

        SetShader(_gameObject, newShader);
    }

    public void Clear()
    {
        if (_savedParent != null)
        {
            _gameObject.transform.parent = _savedParent;
            _gameObject.transform.localPosition = new Vector3(_gameObject.transform.localPosition.x,
                                                              _gameObject.transform.localPosition.y,
                                                              _savedZ);
        }

        ClearValueChangedDelegate();

        ClearShader();
    }

    public void Update(float timeBecameActive)
    {
        if (_material == null) return;

        // With a phase of -pi/2 the sine starts at its minimum when the highlight becomes active;
        // a frequency of 4 gives a period of about 1.57 seconds.
        float result = 1.0f * Mathf.Sin((4.0f) * (Time.time - timeBecameActive) - Mathf.PI * 0.5f);
        // Output is -1 to 1, we want 0 to 1.
        result = (1.0f + result) / 2.0f;

        // Output is now 0-1 :)
        // Now we want our min/max range.
        result = result * 0.6f + 0.2f;

        _material.color = new Color(result, result, result);
    }

    private void SetShader(GameObject gameObject, Shader newShader)
    {
        if (newShader == null) return;

        MeshRenderer renderer = gameObject.GetComponent<MeshRenderer>();
        if (renderer == null) return;

        // With no shader, renderer or material, _material stays null, so Update and ClearShader
        // skip this entry.
        if (renderer.materials.Length == 0)
            return;    

        _material = renderer.materials[0];
        _savedShader = _material.shader;
        _material.shader = newShader;
    }

    private void ClearShader()
    {
        if (_material == null) return;
        if (_savedShader == null) return;

        // The color is reset to white because Update overwrote it with the pulsing grey.
        _material.color = Color.white;
        _material.shader = _savedShader;
        _savedShader = null;
        _material = null;
    }

    private void SetValueChangedDelegate(EZValueChangedDelegate valueChangedDelegate)
    {
        if (valueChangedDelegate == null) return;

        // Passing true includes inactive children, so hidden buttons also get the delegate;
        // ClearValueChangedDelegate searches the same way to remove it.
        UIButton[] buttons = _gameObject.GetComponentsInChildren<UIButton>(true);
        foreach (UIButton button in buttons)
            button.AddValueChangedDelegate(valueChangedDelegate);

        _valueChangedDelegate = valueChangedDelegate;
    }

    private void ClearValueChangedDelegate()
    {
        if (_valueChangedDelegate == null) return;

        UIButton[] buttons = _gameObject.GetComponentsInChildren<UIButton>(true);
        foreach (UIButton button in buttons)
            button.RemoveValueChangedDelegate(_valueChangedDelegate);

        _valueChangedDelegate = null;
    }
}


// Contains multiple RenderHighlightEntries, which setup all the Objects to be Highlighted.
public class RenderHighlight
{
    private float _timeBecameActive = 0;

    private readonly List<RenderHighlightEntry> _entries = new List<RenderHighlightEntry>();

    public RenderHighlight()
    {

    }

    public void Update()
    {
        foreach (RenderHighlightEntry entry in _entries)
            entry.Update(_timeBecameActive);
    }

    public void Setup(IEnumerable<GameObject> gameObjects, Shader newShader, Transform anchorObject, bool tintBackground, EZValueChangedDelegate valueChangedDelegate)
    {
        Assert.Test(gameObjects != null);

        foreach (GameObject gameObject in gameObjects)
            _entries.Add(new RenderHighlightEntry(gameObject, newShader, anchorObject, valueChangedDelegate));

        // Entries are appended, not replaced, so a second Setup without Clear keeps the old
        // entries and restarts the pulse phase for all of them.
        _timeBecameActive = Time.time;
    }

    public void Clear()
    {
        foreach (RenderHighlightEntry entry in _entries)
            entry.Clear();

        _entries.Clear();
    }
}
