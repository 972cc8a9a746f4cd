/*
 * An EZGUI control with no states or transitions that only guarantees a BoxCollider and passes
 * pointer input on to inputDelegate.
 */
using UnityEngine;

public class EZGUICollider : ControlBase {

	#region States

	public override string[] States
	{
		get
		{
			return null;
		}
	}
	#endregion
	#region Transitions

	public override EZTransitionList GetTransitions(int index)
	{ return null; }
	public override EZTransitionList[] Transitions
	{
		get
		{ return null; }
		set
		{ }
	}


	#endregion

	public override void Start()
	{
		base.Start();
		if(gameObject.GetComponent<BoxCollider>() == null) gameObject.AddComponent<BoxCollider>();
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (deleted)
			return;

		if (!m_controlIsEnabled)
		{
			base.OnInput(ref ptr);
			return;
		}

		if (inputDelegate != null)
			inputDelegate( ref ptr);
		// Read again after the delegate runs, since the delegate may have disabled the control;
		// while the control stays enabled, base.OnInput is never called.
		if (!m_controlIsEnabled)
		{
			base.OnInput(ref ptr);
			return;
		}
	}
}
