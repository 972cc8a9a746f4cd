/*
 * Holds a list of editor buttons and fills them in order with resource descriptions; a button with
 * no Desc counts as a free slot.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class MapEditorEntry : MonoBehaviour
{
    [UsedImplicitly]
    public List<MapEditorButton> Buttons = new List<MapEditorButton>();

    private void Start()
    {
    }

    [UsedImplicitly]
    private void Update()
    {
    }

    public bool CanFitAnother()
    {
        // True when at least one button has no Desc yet.
        return Buttons.Find(button => button.Desc == null) != null;
    }

    public void AddResource(WODesc desc, WOPrefabContainer prefabContainer)
    {
        // Only the first free button is filled; when none is free the call does nothing, and when
        // the icon turns out invalid that button clears its Desc and stays free.
        foreach (MapEditorButton button in Buttons)
        {
            if (button.Desc == null)
            {
                button.SetWODesc(desc, prefabContainer);
                break;
            }
        }
    }
}
