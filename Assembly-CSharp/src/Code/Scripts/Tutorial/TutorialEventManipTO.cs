/*
 * Queues a single tutorial-scripted player action at a fixed grid cell: placing an object by Key,
 * picking one up, or rotating one. Begin queues the action. Pickups, rotations and harvestable
 * placements complete at once. Other placements stay open so that Process can poll the cell until
 * the object exists and then apply Lock and LockRotation to it. DoOffsetLocFixups shifts the
 * stored cell by a given offset.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;

[Serializable]
public class TutorialEventManipTO : TutorialEvent {
    public enum Mode {
        Place,
        Pickup,
        Rotation,
    }

    [UsedImplicitly]
    public Mode Operation;

    [UsedImplicitly]
    public string Key;

    [UsedImplicitly]
    public int LocX;

    [UsedImplicitly]
    public int LocY;

    [UsedImplicitly]
    public int Rotation;

    [UsedImplicitly]
    public bool Lock;

    [UsedImplicitly]
    public bool LockRotation;

    public override string GetAutoDescription() {
        return string.Format("{0} {1} at ({2}, {3}) Lock: {4}", Operation, Key ?? "<unset>", LocX, LocY, Lock);
    }

    /// <summary>
    /// Adds the offset to the target cell, e.g. (3, 4) with offset (10, -2) becomes (13, 2).
    /// </summary>
    public override void DoOffsetLocFixups(int offsetX, int offsetY) {
        base.DoOffsetLocFixups(offsetX, offsetY);
        LocX += offsetX;
        LocY += offsetY;
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        base.Begin(gameInstance, tutorialMgr);

        switch (Operation) {
            case Mode.Place: {
                WODesc desc = gameInstance.Game.Config.WODescMgr.GetWODesc(Key);
                // Harvestables go through the tutorial command with a fixed rotation of 0 and
                // complete here, so Process never applies Lock or LockRotation to them; anything
                // else is placed as a resource that carries Rotation in its metadata.
                if (desc.IsHarvestable == true) {
                    PlayerActionTutorialCommand command = new PlayerActionTutorialCommand(gameInstance.LocalPlayer, CommandType.PlaceHarvestable);
                    // Parameters are positional strings in this order: x, y, rotation, then key.
                    command.AddParam(LocX.ToString());
                    command.AddParam(LocY.ToString());
                    command.AddParam(0.ToString()); // rotation
                    command.AddParam(Key);

                    gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(command);

                    HasCompleted = true;
                } else {
                    WorldObjectMetadata metaData = new WorldObjectMetadata();
                    metaData.Rotation = Rotation;

                    // HasCompleted is left false here so that Process can lock the object once it
                    // appears.
                    gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionPlaceResource(gameInstance.LocalPlayer, new WorldLoc(LocX, LocY), Key, metaData, false, -1));
                }
            }
            break;
            case Mode.Pickup:
                gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionPickupResource(gameInstance.LocalPlayer, new WorldLoc(LocX, LocY)));
                HasCompleted = true;
                break;
            case Mode.Rotation:
                gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionRotateResource(gameInstance.LocalPlayer, new WorldLoc(LocX, LocY), Rotation));
                HasCompleted = true;
                break;
        }
    }

    public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        if (HasCompleted == true) {
            return;
        }

        // Placement is only queued, so the object may not exist for several frames; this keeps
        // returning until it does.
        TerrainObject terrainObject = gameInstance.Game.World.GetTerrainObject(new WorldLoc(LocX, LocY));
        if (terrainObject == null) {
            // we're still waiting on it to be available
            return;
        }

        terrainObject.SetLocked(Lock);
        terrainObject.SetLockedRotation(LockRotation);

        HasCompleted = true;
    }
}
