/*
 * Turns a button change on a store row into a purchase action, and clears the scroll list when the
 * store is shown.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class StoreTabPanel : MonoBehaviour
{
	[UsedImplicitly] public UIScrollList ScrollList;
	[UsedImplicitly] public GameObject EntryPrefab; 
	
	public void ButtonValueChanged(IUIObject uiObject)
	{
		// The button's parent transform is expected to carry the StoreListEntry that holds the
		// row's description.
		StoreListEntry storeEntry = uiObject.gameObject.transform.parent.GetComponent<StoreListEntry>();
		WODesc woDesc = storeEntry.WODesc;
		
		Assert.Test(!(woDesc == null));
		
		// send a player action
		PlayerActionPurchase action = new PlayerActionPurchase(Globals.GameInstance.LocalPlayer, woDesc.Key);
		Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(action);
	}		
	
	[UsedImplicitly] public void SetupForShow()
	{
		if(ScrollList == null || EntryPrefab == null)
		{
			return;	
		}
		
		// The list is cleared only when this lookup succeeds; a missing prince description leaves
		// the list as it was.
		PrinceDescription desc = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(Globals.GameInstance.PrinceDescription.PrinceID);
		
		if(desc == null)
		{
			return;	
		}

		ScrollList.ClearList(true);
	}
}
