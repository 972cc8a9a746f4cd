/*
 * Tutorial step about a resource: selecting its button, or placing or picking up a given number of
 * it. For Placed and PickedUp, Begin subscribes a local-player callback that counts matching
 * resources and installs FilterPlayerAction on the player action queue; End removes both. Selected
 * is checked in Process against the UI's selected button. The action filter can reject player
 * actions of the wrong kind or ones that fall outside the focus locations copied at Begin.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;

[Serializable]
public class TutorialConditionResource : TutorialCondition
{
	public enum ResourceAction
	{
		Selected,
		Placed,
		PickedUp
	}

	public enum PlayerActionFilterType
	{
		None,
		DisallowOtherActions,
		AdjacentFocusLoc,
		AtFocusLoc
	}

	[UsedImplicitly] public ResourceAction Action;
	[UsedImplicitly] public string ResourceKey;
	[UsedImplicitly] public int NumRequired = 1;
	[UsedImplicitly] public PlayerActionFilterType FilterType;
	[UsedImplicitly] public string FocusLocKeyFilter;
	/// <summary>
	/// Snapshot of the manager's focus locations taken at Begin, narrowed to FocusLocKeyFilter when
	/// that key is set.
	/// </summary>
	private List<TutorialMgrFocusLoc> _focusLocs;
	/// <summary>
	/// Number of matching resources counted since Begin.
	/// </summary>
	private int _numDone;

	private bool CheckFocusLocFilter(GameInstance gameInstance, List<TutorialMgrFocusLoc> focusLocs, WODesc desc, WorldLoc loc)
	{
		// None and DisallowOtherActions do no location check. DisallowOtherActions works through
		// FilterPlayerAction, which rejects other action types.
		if (FilterType == PlayerActionFilterType.None)
			return true;

		if (FilterType == PlayerActionFilterType.DisallowOtherActions)
			return true;

		Assert.Test(desc != null, "desc != null");
		// When ResourceKey is set, any other resource fails the filter.
		if (!String.IsNullOrEmpty(ResourceKey))
		{
			if (desc.Key != ResourceKey)
				return false;
		}

		// Not super-optimized, but the counts are small and we don't do this every frame...
		switch (FilterType)
		{
			case PlayerActionFilterType.AdjacentFocusLoc:
				// With no focus locations the loop never runs, and the placement is disallowed.
				foreach (TutorialMgrFocusLoc focusLoc in focusLocs)
				{
					// Generate a set of locations to check for this resource
					WorldLoc resourceLoc = desc.GetPlacementLocation(loc, gameInstance.Game.World.XSize, gameInstance.Game.World.YSize);
					List<WorldLoc> locs = new List<WorldLoc>();
					float xOffsetLowest = (desc.XS - 1) / 2f;
					float yOffsetLowest = (desc.YS - 1) / 2f;
					for (float xOffset = -xOffsetLowest; xOffset <= xOffsetLowest; xOffset++)
					{
						for (float yOffset = -yOffsetLowest; yOffset <= yOffsetLowest; yOffset++)
						{
							locs.Add(new WorldLoc(resourceLoc.X + xOffset, resourceLoc.Y + yOffset));
						}
					}

					foreach (WorldLoc locToCheck in locs)
					{
						// Each cell is normalised against the world size before it is compared.
						locToCheck.Normalize(gameInstance.Game.World.XSize, gameInstance.Game.World.YSize);
						if (locToCheck.Equals(focusLoc))
						{
							// Placed on the super special location, disallow
							return false;
						}

						// Check to see if this loc is adjacent to the current focus loc
						WorldLoc diff = locToCheck.Diff(focusLoc.Loc, gameInstance.Game.World);
						// Absolute offsets that sum to 1 mean the cell shares an edge with the
						// focus location; diagonal neighbours give 2 and do not count.
						diff.X = Math.Abs(diff.X);
						diff.Y = Math.Abs(diff.Y);
						if (diff.X + diff.Y == 1)
						{
							// Matches a super special location, allow
							return true;
						}
					}
				}
				// No matches, disallow
				return false;

			case PlayerActionFilterType.AtFocusLoc:
				// Only the placement cell itself is compared, not the full footprint; any focus
				// location on that cell passes.
				WorldLoc resLoc = desc.GetPlacementLocation(loc, gameInstance.Game.World.XSize, gameInstance.Game.World.YSize);
				bool locFound = false;
				foreach (TutorialMgrFocusLoc focusLoc in focusLocs)
				{
					if (resLoc.IsSameCell(focusLoc.Loc))
					{
						locFound = true;
					}
				}
				if (!locFound)
				{
					return false;
				}
				break;

			default:
				throw new ArgumentOutOfRangeException();
		}

		return true;
	}

	private bool FilterPlayerAction(GameInstance gameInstance, PlayerAction action)
	{
		// None lets every action through. Otherwise the action must be the type that matches
		// Action, or it is rejected.
		if (FilterType == PlayerActionFilterType.None)
			return true;

		switch (Action)
		{
			case ResourceAction.Placed:
				PlayerActionPlaceResource place = action as PlayerActionPlaceResource;
				if (place == null)
				{
					return false;
				}
				// The resource's description is looked up for the local player's index so that its
				// key and size can be checked.
				WODesc desc = gameInstance.Game.Config.WODescMgr.GetWODesc(place.Resource, gameInstance.LocalPlayer.PlayerIndex);
				if (!CheckFocusLocFilter(gameInstance, _focusLocs, desc, place.Loc))
				{
					return false;
				}
				break;

			case ResourceAction.PickedUp:
				PlayerActionPickupResource pickup = action as PlayerActionPickupResource;
				if (pickup == null)
				{
					return false;
				}
				TerrainObject to = gameInstance.Game.World.GetTerrainObject(pickup.Loc);
				if (to == null)
					// Already did it, return true
					return true;

				// For pickups, the check uses the description of the terrain object at the pickup
				// location.
				if (!CheckFocusLocFilter(gameInstance, _focusLocs, to.WODesc, pickup.Loc))
				{
					return false;
				}
				break;

			default:
				// Selected lands here, but Begin never installs the filter for Selected.
				throw new ArgumentOutOfRangeException();
		}
		
		return true;
	}

	public override string GetAutoDescription()
	{
		return string.Format("{0} {1}", Action, ResourceKey);
	}

	private void OnResourceAddedOrPickedUp(TerrainObject to, WorldLoc loc, WODesc desc, CurrencySet arg3, int arg4)
	{
		if (HasBeenSatisified)
			return;

		// The focus target follows the latest event even when the resource key does not match.
		Loc = loc.Clone();
		WorldObject = to;

		if (desc.Key == ResourceKey)
		{
			_numDone++;
		}
		// Uses equality, so the step is satisfied when the count reaches NumRequired exactly; for
		// example, NumRequired 2 becomes true on the second matching resource.
		HasBeenSatisified = _numDone == NumRequired;
	}

	public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		base.Begin(gameInstance, tutorialMgr);

		// Store this off locally
		_numDone = 0;
		// A new list is made, so removing non-matching keys leaves the manager's list unchanged.
		_focusLocs = new List<TutorialMgrFocusLoc>(tutorialMgr.FocusLocs);
		if (!string.IsNullOrEmpty(FocusLocKeyFilter))
		{
			_focusLocs.RemoveAll(loc => loc.Key != FocusLocKeyFilter);
		}

		switch (Action)
		{
			case ResourceAction.Selected:
				// Nothing to do up front
				break;

			case ResourceAction.Placed:
				gameInstance.LocalPlayer.AddResourcePlacedHandler(OnResourceAddedOrPickedUp);
				// Installing the filter here and clearing it in End ties the restriction to this
				// step's lifetime.
				gameInstance.PlayerActionQueueMgr.SetPlayerActionFilter(FilterPlayerAction);
				break;

			case ResourceAction.PickedUp:
				gameInstance.LocalPlayer.AddResourcePickedUpHandler(OnResourceAddedOrPickedUp);
				gameInstance.PlayerActionQueueMgr.SetPlayerActionFilter(FilterPlayerAction);
				break;

			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	public override void End(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		base.End(gameInstance, tutorialMgr);

		switch (Action)
		{
			case ResourceAction.Selected:
				// Nothing to do up front
				break;

			case ResourceAction.Placed:
				gameInstance.LocalPlayer.RemoveResourcePlacedHandler(OnResourceAddedOrPickedUp);
				gameInstance.PlayerActionQueueMgr.ClearPlayerActionFilter();
				break;

			case ResourceAction.PickedUp:
				gameInstance.LocalPlayer.RemoveResourcePickedUpHandler(OnResourceAddedOrPickedUp);
				gameInstance.PlayerActionQueueMgr.ClearPlayerActionFilter();
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr)
	{
		if (HasBeenSatisified)
			return;

		switch (Action)
		{
			case ResourceAction.Selected:
				// Check the resource key
				string resourceButton = tutorialMgr.GameUI.GetSelectedResourceButton();
				// Once this is true, Process returns at the top, so the match latches.
				HasBeenSatisified = resourceButton == ResourceKey;
				break;

			case ResourceAction.Placed:
				// Handling in AddResourceHandler, not Update
				break;

			case ResourceAction.PickedUp:
				// Handling in PickupResourceHandler, not Update
				break;

			default:
				throw new ArgumentOutOfRangeException();
		}
	}
}
