/*
 * Setup gathers the section markers from the active tutorial's events, in order, and pairs them
 * one to one with SectionButtons. Buttons past the section count are hidden, and each shown button
 * is enabled only for a cleared or available section. A tap restarts the tutorial at that
 * section's key and releases the window. Setup can run again without adding handlers twice.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// The tutorial's section picker: a button for each section of the running tutorial, the cleared ones and
/// the next one open; picking one restarts the tutorial at that section.
/// </summary>
public class TutorialWindow : WindowWithOverlay
{
    [UsedImplicitly] public BTButton[] SectionButtons;

    private readonly List<TutorialEventSectionMarker> _sections = new List<TutorialEventSectionMarker>();
    /// <summary>
    /// Set after the first Setup so that later calls do not add a second tap handler to each
    /// button.
    /// </summary>
    private bool _buttonsHooked;

    public void Setup()
    {
        _sections.Clear();
        TutorialMgr tutorialMgr = Globals.GameInstance.ActiveTutorialMgr;
        foreach (TutorialEvent tutorialEvent in tutorialMgr.TutorialBundle.Events)
        {
            TutorialEventSectionMarker marker = tutorialEvent as TutorialEventSectionMarker;
            if (marker != null)
            {
                _sections.Add(marker);
            }
        }

        for (int i = 0; i < SectionButtons.Length; i++)
        {
            BTButton button = SectionButtons[i];
            button.gameObject.SetActive(i < _sections.Count);
            if (!_buttonsHooked)
            {
                // A copy of the loop index, so each handler keeps its own button's index rather
                // than the shared loop variable's last value.
                int section = i;
                button.AddInputDelegate(delegate(ref POINTER_INFO ptr)
                {
                    if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
                    {
                        OnSectionPicked(section);
                    }
                });
            }
            if (i >= _sections.Count)
            {
                continue;
            }

            button.Text = _sections[i].Title;
            button.controlIsEnabled = _sections[i].IsCleared || _sections[i].IsAvailable;
        }
        _buttonsHooked = true;
    }

    private void OnSectionPicked(int section)
    {
        // The index is looked up at tap time, so it reads the list from the latest Setup.
        Globals.GameInstance.ActiveTutorialMgr.SetSection(_sections[section].Key);
        Release();
    }
}
