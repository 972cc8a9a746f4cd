/*
 * Context menu for a recipe altar with change-recipe, rotate and pick-up buttons. Setup stores the
 * altar's proxy, shifts the menu by the given offset and asks the camera to keep LayoutInfo inside
 * its centering rect. Each frame, Update enables each button and colours its text from the altar's
 * lock flags and frozen state; in edit mode every button is enabled. Each click handler first
 * checks that the proxy still holds a WORecipeAltar and that a game instance exists. Pick-up and a
 * successful change-recipe then hide and unparent the menu, while rotate queues an action and
 * leaves it open.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class RecipeAltarPrompt : MonoBehaviour
{
	public BTButton ChangeRecipeButton;

	public BTButton RotateButton;

	public BTButton PickupButton;

	public SpriteText ChangeRecipeButtonText;

	public SpriteText RotateButtonText;

	public SpriteText PickupButtonText;

	public Color EnabledButtonTextColor;

	public Color DisabledButtonTextColor;

	public LayoutInfo LayoutInfo;

	/// <summary>
	/// Set by Setup; until then Update and every click handler return early.
	/// </summary>
	private WorldObjectProxy _recipeAltarProxy;

	public void Setup(WorldObjectProxy recipeAltarProxy, Vector3 offset) {
		_recipeAltarProxy = recipeAltarProxy;
		// The offset is added to the current position, so each call to Setup moves the menu
		// further.
		transform.localPosition += offset;
		if (_recipeAltarProxy != null && _recipeAltarProxy.GameInstance != null) {
			_recipeAltarProxy.GameInstance.CameraController.EnsureWorldUIGameObjectInCenteringRect(LayoutInfo);
		}
	}

	[UsedImplicitly]
	private void Update() {
		if (_recipeAltarProxy == null || _recipeAltarProxy.WorldObject == null) {
			return;
		}

		var recipeAltar = _recipeAltarProxy.WorldObject as WORecipeAltar;
		if (recipeAltar == null) {
			return;
		}

		if (!Globals.GameInstance.Game.IsEditMode) {
			var recipeButtonInteractable = !recipeAltar.LockedRecipe && !recipeAltar.IsFrozen();
			var rotateButtonInteractable = !recipeAltar.LockedRotation && !recipeAltar.IsFrozen();
			// Pick-up needs rotation, the general lock and the recipe all unlocked and the altar
			// not frozen; any one of these disables it.
			var pickupButtonInteractable = !recipeAltar.LockedRotation && !recipeAltar.Locked && !recipeAltar.LockedRecipe && !recipeAltar.IsFrozen();
			ChangeRecipeButton.controlIsEnabled = recipeButtonInteractable;
			RotateButton.controlIsEnabled = rotateButtonInteractable;
			PickupButton.controlIsEnabled = pickupButtonInteractable;

			ChangeRecipeButtonText.Color = recipeButtonInteractable ? EnabledButtonTextColor : DisabledButtonTextColor;
			RotateButtonText.Color = rotateButtonInteractable ? EnabledButtonTextColor : DisabledButtonTextColor;
			PickupButtonText.Color = pickupButtonInteractable ? EnabledButtonTextColor : DisabledButtonTextColor;
		}
		else {
			ChangeRecipeButton.controlIsEnabled = true;
			RotateButton.controlIsEnabled = true;
			PickupButton.controlIsEnabled = true;

			ChangeRecipeButtonText.Color = EnabledButtonTextColor;
			RotateButtonText.Color = EnabledButtonTextColor;
			PickupButtonText.Color = EnabledButtonTextColor;
		}
	}


	[UsedImplicitly]
	private void OnCloseClicked() {
		gameObject.SetActive(false);
		gameObject.transform.parent = null;
	}

	[UsedImplicitly]
	private void OnPickupClicked() {
		if (_recipeAltarProxy == null || _recipeAltarProxy.WorldObject == null || !(_recipeAltarProxy.WorldObject is WORecipeAltar) || Globals.GameInstance == null) {
			return;
		}

		// The move request uses the altar's location, not the object itself.
		Globals.GameInstance.GameInputMgr.MoveResource(_recipeAltarProxy.WorldObject.Loc);

		gameObject.SetActive(false);
		gameObject.transform.parent = null;
	}

	[UsedImplicitly]
	private void OnChangeRecipeClicked() {
		if (_recipeAltarProxy == null || _recipeAltarProxy.WorldObject == null || !(_recipeAltarProxy.WorldObject is WORecipeAltar) || Globals.GameInstance == null) {
			return;
		}

		var recipeAltar = _recipeAltarProxy.WorldObject as WORecipeAltar;
		// If the sub-window is not a Court, nothing happens and the menu stays open.
		var court = Globals.WindowMgr.ShowSubWindow("Court") as Court;

		if (court != null) {
			// Switch selection mode
			court.EnterRecipeSelectionMode(recipeAltar.ReplaceWithRecipeAltar);

			// Set output good type
			var goodKey = recipeAltar.GetOutputGoodKey();
			// An altar that already has an output good opens the detailed menu for it; one without
			// opens the general crafter menu.
			if (!string.IsNullOrEmpty(goodKey)) {
				var goodDesc = recipeAltar.GetOutputGoodDesc();
				court.DisplayDetailedCrafterMenu(goodDesc);
			}
			else {
				court.DisplayCrafterMenu();
			}

			// Done. Hide context menu
			gameObject.SetActive(false);
			gameObject.transform.parent = null;
		}

		return;
	}

	[UsedImplicitly]
	private void OnRotateClicked() {
		if (_recipeAltarProxy == null || _recipeAltarProxy.WorldObject == null || !(_recipeAltarProxy.WorldObject is WORecipeAltar) || Globals.GameInstance == null) {
			return;
		}

		var action = Globals.GameInstance.GameInputMgr.CreateRotateResourceAction(_recipeAltarProxy.WorldObject.Loc);
		// A null action means nothing is queued and the click has no effect.
		if (action != null) {
			Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(action);
		}
	}
}
