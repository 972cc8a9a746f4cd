/*
 * Drives a palace prompt with buttons to take, recover and clear the local player's snapshot, plus
 * a cancel button. Setup stores the palace proxy and asks the camera to keep the prompt's layout
 * area in view. Each Update enables and colors the buttons from whether the local player holds a
 * non-empty snapshot. Each click handler builds a PlayerActionSnapshot, checks CanDoAction against
 * the current game, and either queues it on the global action queue or shows an error box; recover
 * and clear queue it only after a confirmation popup. Cancel, or a missing proxy or game instance
 * in Update, deactivates the prompt and detaches it from its parent.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class PalacePrompt : MonoBehaviour
{
	public BTButton SaveButton;
	public BTButton RecoverButton;
	public BTButton ClearButton;
	public BTButton CancelButton;
	
	public SpriteText SaveButtonText;
	public SpriteText RecoverButtonText;
	public SpriteText ClearButtonText;
	public SpriteText CancelButtonText;
	
	public Color EnabledButtonTextColor;
	public Color DisabledButtonTextColor;
	
	public LayoutInfo LayoutInfo;
	
	/// <summary>
	/// Set only by Setup; every handler and Update check it and its GameInstance before use.
	/// </summary>
	private WorldObjectProxy _palaceProxy;
	
    public void Setup(WorldObjectProxy palaceProxy)
    {
		_palaceProxy = palaceProxy;
		if (_palaceProxy != null && _palaceProxy.GameInstance != null)
		{
			// Skipped when there is no proxy or game instance, so the prompt is then left wherever
			// it was placed.
			_palaceProxy.GameInstance.CameraController.EnsureWorldUIGameObjectInCenteringRect(LayoutInfo);
		}
    }

	[UsedImplicitly] private void OnSaveClicked()
	{	
		if(_palaceProxy == null || _palaceProxy.GameInstance == null)
		{
			return;
		}
		
		GameInstance gameInstance = _palaceProxy.GameInstance;
		Game game = gameInstance.Game;
		
		// Taking a snapshot is queued at once with no confirmation, unlike recover and clear.
		PlayerActionSnapshot snapAction = new PlayerActionSnapshot(gameInstance.LocalPlayer, PlayerActionSnapshot.SnapshotAction.Take);
		if(snapAction.CanDoAction(game))
		{
			Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(snapAction);
		}		
		else
		{
			PopupManager.ShowMessageBox("Error", "Unable to take snapshot at this time.", null, PopupPriority.High, "ok");
		}
	}
	
	[UsedImplicitly] private void OnRecoverClicked()
	{
		if(_palaceProxy == null || _palaceProxy.GameInstance == null)
		{
			return;
		}
		
		GameInstance gameInstance = _palaceProxy.GameInstance;
		Game game = gameInstance.Game;
		
		PlayerActionSnapshot snapAction = new PlayerActionSnapshot(gameInstance.LocalPlayer, PlayerActionSnapshot.SnapshotAction.Recover);
		if(snapAction.CanDoAction(game))
		{
            // CanDoAction is checked when the button is clicked, not when the popup is confirmed;
            // the lambda captures snapAction and queues it only on confirmation.
            PopupManager.ShowTwoButtonMessageBox("Recover snapshot?", "This action may modify your current world.",
					() => { Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(snapAction); }, PopupPriority.Normal, "ok");
		}		
		else
		{
			PopupManager.ShowMessageBox("Error", "Unable to recover snapshot at this time.", null, PopupPriority.High, "ok");
		}
	}
	
	[UsedImplicitly] private void OnClearClicked()
	{
		if(_palaceProxy == null || _palaceProxy.GameInstance == null)
		{
			return;
		}
		
		GameInstance gameInstance = _palaceProxy.GameInstance;
		Game game = gameInstance.Game;
		
		PlayerActionSnapshot snapAction = new PlayerActionSnapshot(gameInstance.LocalPlayer, PlayerActionSnapshot.SnapshotAction.Clear);
		if(snapAction.CanDoAction(game))
		{
            PopupManager.ShowTwoButtonMessageBox("Clear snapshot?", "This action will permanently remove your current snapshot.",
					() => { Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(snapAction); }, PopupPriority.Normal, "ok");
		}		
		else
		{
			PopupManager.ShowMessageBox("Error", "Unable to clear snapshot at this time.", null, PopupPriority.High, "ok");
		}
	}
	
	[UsedImplicitly] private void OnCancelClicked()
	{
		// Deactivated first, then unparented, matching what Update does when the proxy is lost.
		gameObject.SetActive(false);
		gameObject.transform.parent = null;
	}
	
	[UsedImplicitly] private void Update()
	{
		if(_palaceProxy == null || _palaceProxy.GameInstance == null)
		{
			// not sure if this ever gets called.
			gameObject.SetActive(false);
			gameObject.transform.parent = null;
			return;
		}
		
		GameInstance gameInstance = _palaceProxy.GameInstance;
		// A null snapshot and an empty snapshot both count as having no snapshot.
		bool hasValidSnap = gameInstance.LocalPlayer.Snapshot != null && !gameInstance.LocalPlayer.Snapshot.IsEmpty();
		
		// enabled or disabled?
		SaveButton.controlIsEnabled = !hasValidSnap;
		// Save and Recover/Clear are always opposite: with a valid snapshot Save is off and
		// Recover and Clear are on, and without one the reverse; Cancel is always on.
		RecoverButton.controlIsEnabled = hasValidSnap;
		ClearButton.controlIsEnabled = hasValidSnap;
		CancelButton.controlIsEnabled = true;
		
		// color and opacity
		SaveButtonText.Color = hasValidSnap ? DisabledButtonTextColor : EnabledButtonTextColor;
		// Text colors follow the same rule as the enabled flags, so each label matches its
		// button's state.
		RecoverButtonText.Color = hasValidSnap ? EnabledButtonTextColor : DisabledButtonTextColor;
		ClearButtonText.Color = hasValidSnap ? EnabledButtonTextColor : DisabledButtonTextColor;
		CancelButtonText.Color = EnabledButtonTextColor;
	}
}
