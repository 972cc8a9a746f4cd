/*
 * ScriptableObject base for tutorial entries. It carries a tag, an Enabled switch, and a
 * ManagerHasHandled flag that only SetManagerHasHandled sets and that Reset, OnEnable and
 * ClearManagerHasHandled clear.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class TutorialEntry : ScriptableObject
{
	[UsedImplicitly] public string Tag;
	[UsedImplicitly] public bool Enabled = true;

	public bool ManagerHasHandled { get; private set; }

	public virtual string GetAutoDescription()
	{
		return "<none>";
	}

	public virtual void Reset()
	{
		ManagerHasHandled = false;
	}

	public virtual void OnEnable()
	{
		ManagerHasHandled = false;
	}

	public void SetManagerHasHandled()
	{
		ManagerHasHandled = true;
	}

	public virtual void ClearManagerHasHandled()
	{
		ManagerHasHandled = false;
	}
}
