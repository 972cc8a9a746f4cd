/*
 * Creates and reuses floating text entries. Add takes an inactive entry from the recycle list, or
 * instantiates EntryPrefab under this object, then initializes it with the shared Duration and
 * Speed. Entries call Recycle when their fade ends, which deactivates them and stores them for
 * reuse.
 */
using System.Collections.Generic;
using LanleVo.Simulation;
using UnityEngine;

public class BubbleTextMgr : MonoBehaviour
{
    private readonly List<BubbleTextEntry> _recycledEntries = new List<BubbleTextEntry>();

    public Object EntryPrefab;
    public float Duration = 3.0f;
    public float Speed = 40.0f;

    private void Start()
    {
        Assert.Test(EntryPrefab != null);
    }

    public void Add(WorldLoc loc, string str, Color color)
    {
        BubbleTextEntry newEntry = GetNewEntry();
        newEntry.Init(loc, str, color, Duration, Speed, this);
    }

    private BubbleTextEntry GetNewEntry()
    {
        BubbleTextEntry returnValue = null;

        if (_recycledEntries.Count > 0)
        {
            // Taking from the end of the list makes removal cheap, with no shifting of the other
            // items.
            returnValue = _recycledEntries[_recycledEntries.Count - 1];
            _recycledEntries.RemoveAt(_recycledEntries.Count - 1);
            returnValue.gameObject.SetActive(true);
        }
        else
        {
            GameObject newGo = Instantiate(EntryPrefab) as GameObject;
            returnValue = newGo.GetComponent<BubbleTextEntry>();
            newGo.transform.parent = gameObject.transform;
        }

        return returnValue;
    }

    public void Recycle(BubbleTextEntry entry)
    {
        entry.gameObject.SetActive(false);
        _recycledEntries.Add(entry);
    }
}
