using LanleVo.Simulation;
using UnityEngine;
using JetBrains.Annotations;

public class Store : WindowWithOverlay
{
	public GameObject TabGameObject;
	
	private CurrencySetPlayer _lastCurrencySet;
	private ResourceSet _purchasedResourceSet;
	
	// Update is called once per frame
	[UsedImplicitly] public override void Update ()
	{
		base.Update();
	}
	
	// We need to reset the tab buttons when this is hidden because they aren't children of the Store and won't
	// get messages like Release() on We
	public override void OnHide()
	{
		base.OnHide();
		TabGameObject.SendMessage("OnHide", SendMessageOptions.DontRequireReceiver);
	}
	
	public override void OnShow()
	{
		base.OnShow();
	}
	
	// Called by the close button
	[UsedImplicitly] public void OnDoneButtonClicked()
	{
		Release();
	}
}
