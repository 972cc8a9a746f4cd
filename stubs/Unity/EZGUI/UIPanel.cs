// Stands in for the EZ GUI kit: panels (UIPanelBase, UIPanel, UIInteractivePanel), UIPanelManager's show
// modes and the transitions a panel plays as it is brought in or dismissed. A transition here has no
// animations of its own: it ends on the panel's next frame and then calls its end delegates. A dismissed panel's
// transition takes it out of sight and leaves it active (its callers bring it in again or deactivate it themselves), so
// the panel keeps whether it was last brought in or dismissed.
using System.Collections.Generic;
using UnityEngine;

public class EZTransition
{
	public delegate void OnTransitionEndDelegate(EZTransition transition);

	protected List<OnTransitionEndDelegate> endDelegates = new List<OnTransitionEndDelegate>();

	public void AddTransitionEndDelegate(OnTransitionEndDelegate del)
	{
		endDelegates.Add(del);
	}

	internal bool IsRunning { get; private set; }

	public void Start()
	{
		IsRunning = true;
	}

	// Called as each animation of the transition ends; then the end delegates run once.
	public void OnAnimEnd(EZAnimation anim)
	{
		IsRunning = false;
		List<OnTransitionEndDelegate> dels = endDelegates;
		endDelegates = new List<OnTransitionEndDelegate>();
		foreach (OnTransitionEndDelegate del in dels)
			del(this);
	}
}

public class EZTransitionList
{
	public EZTransition[] list;
}

public class UIPanelManager : MonoBehaviour
{
	public enum SHOW_MODE
	{
		BringInForward, BringInBack, DismissForward, DismissBack
	}
}

public abstract class UIPanelBase : MonoBehaviour
{
	protected EZTransition[] transitions = { new EZTransition(), new EZTransition(), new EZTransition(), new EZTransition() };

	public EZTransition GetTransition(int index)
	{
		return transitions[index];
	}

	public bool Dismissed { get; private set; }

	public void StartTransition(UIPanelManager.SHOW_MODE mode)
	{
		Dismissed = mode == UIPanelManager.SHOW_MODE.DismissForward || mode == UIPanelManager.SHOW_MODE.DismissBack;
		if (!Dismissed)
			gameObject.SetActive(true);
		transitions[(int)mode].Start();
	}

	public virtual void Update()
	{
		foreach (EZTransition transition in transitions)
		{
			if (transition.IsRunning)
				transition.OnAnimEnd(null);
		}
	}

	public void BringIn()
	{
		StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}

	public void Dismiss()
	{
		StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	}
}

public class UIPanel : UIPanelBase
{
}

public class UIInteractivePanel : UIPanelBase
{
	public Vector3 dragBoundaryMin;
	public Vector3 dragBoundaryMax;
}
