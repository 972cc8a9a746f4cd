/*
 * Asset that holds a tutorial's XML config, a binary TextAsset and an ordered list of tutorial
 * events, with helpers to edit that list.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialBundle : ScriptableObject
{
	[UsedImplicitly] public TextAsset ConfigXmlFile;
	[UsedImplicitly] public TextAsset TutorialBinary;
	[UsedImplicitly] public List<TutorialEvent> Events = new List<TutorialEvent>();

	public void AddEvent(TutorialEvent evt)
	{
		Events.Add(evt);
	}

	public void InsertEvent(int index, TutorialEvent evt)
	{
		Events.Insert(index, evt);
	}

	public void RemoveDisabled()
	{
		// Filters the list in place and keeps the order of the remaining events; any event whose
		// Enabled is false is dropped.
		Events.RemoveAll(@event => !@event.Enabled);
	}
}
