using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

[Serializable]
public class TutorialEventPlaceObjectsEntry {
    [UsedImplicitly]
    public string Key;

    [UsedImplicitly]
    public float LocX;

    [UsedImplicitly]
    public float LocY;

    [UsedImplicitly]
    public int Rotation;

    [UsedImplicitly]
    public bool Lock;

    [UsedImplicitly]
    public bool IsTutorialObject;

    [UsedImplicitly]
    public string FocusKey;

    [UsedImplicitly]
    public bool LockRotation;

    [UsedImplicitly]
    public int MarkForMoveTo;
}

[Serializable]
public class TutorialEventPlaceObjects : TutorialEvent {
    [UsedImplicitly]
    public float PlacementTiming = 0.5f;

    [UsedImplicitly]
    public float EndWaitTiming = 0.5f;

    [UsedImplicitly]
    public List<TutorialEventPlaceObjectsEntry> Entries = new List<TutorialEventPlaceObjectsEntry>();

    [UsedImplicitly]
    public int PlayerIndex = 1;    // need to make sure we use the right player index for placing objects. Could pull it from the tutorial section marker, but that won't work for the in editor testing

    [UsedImplicitly]
    public bool LockAll;

    [UsedImplicitly]
    public bool TutorialAll;

    [UsedImplicitly]
    public bool LockAllRotation;

    private float _lastTime;
    private int _currEntry;

    public override string GetAutoDescription() {
        return string.Format("Place Objects: {0}", Entries.Count);
    }

    public TutorialEventPlaceObjectsEntry GetEntryByLoc(WorldLoc loc) {
        return Entries.Find(entry => {
            if ((int)loc.X != entry.LocX) {
                return false;
            } else if ((int)loc.Y != entry.LocY) {
                return false;
            }

            return true;
        });
    }

    public void DoRadialSort(Game game) {
        // the object that we should be sorting our entries by
        WOSellStore store = game.WorldObjectsMgr.AllWorldObjects.Find(o => o is WOSellStore && o.PlayerIndex == PlayerIndex) as WOSellStore;
        if (store == null) {
            return;
        }

        Vector2 center = new Vector2(store.Loc.X, store.Loc.Y);

        Entries.Sort((entry1, entry2) => {
            Vector2 loc1 = new Vector2(entry1.LocX, entry1.LocY);
            Vector2 loc2 = new Vector2(entry2.LocX, entry2.LocY);

            float dist1 = Vector2.Distance(loc1, center);
            float dist2 = Vector2.Distance(loc2, center);
            if (dist1 < dist2) {
                return -1;
            } else if (dist1 > dist2) {
                return 1;
            } else {
                return 0;
            }
        });
    }

    public TutorialEventPlaceObjectsEntry AddEntry() {
        TutorialEventPlaceObjectsEntry newEntry = new TutorialEventPlaceObjectsEntry();
        Entries.Add(newEntry);

        return newEntry;
    }

    public TutorialEventPlaceObjectsEntry InsertEntryAtStart() {
        TutorialEventPlaceObjectsEntry newEntry = new TutorialEventPlaceObjectsEntry();
        Entries.Insert(0, newEntry);

        return newEntry;
    }

    public void RemoveEntry(TutorialEventPlaceObjectsEntry entry) {
        Entries.Remove(entry);
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY) {
        base.DoOffsetLocFixups(offsetX, offsetY);
        foreach (TutorialEventPlaceObjectsEntry entry in Entries) {
            entry.LocX += offsetX;
            entry.LocY += offsetY;
        }
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        _currEntry = 0;
        _lastTime = 0f;
        Entries.RemoveAll(entry => string.IsNullOrEmpty(entry.Key));    // we occassionally leave empty objects around, and this removes them

        // we could auto populate the loc from the world objects, but for the early tutorials at least we want them set up ahead of time
        // mainly cause it allows us to instantly drop them in place (takes multiple frames to auto populate and query)

        if (Entries.Count == 0) {
            // go ahead and end if we have no objects, instead of waiting for time
            HasCompleted = true;
        }
    }

    public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr) {
        if (_currEntry >= Entries.Count) {
            if (Time.time >= _lastTime + EndWaitTiming) {
                HasCompleted = true;
            }
            return;
        }

        if (Time.time < _lastTime + PlacementTiming) {
            return;
        }

        TutorialEventPlaceObjectsEntry entry = Entries[_currEntry];
        PlayerActionTutorialCommand command = new PlayerActionTutorialCommand(gameInstance.LocalPlayer, CommandType.PlaceHarvestable);
        command.AddParam(entry.LocX.ToString());
        command.AddParam(entry.LocY.ToString());
        command.AddParam(entry.Rotation.ToString());
        command.AddParam(entry.Key);
        if (LockAll) {
            command.AddParam(true.ToString());
        } else {
            command.AddParam(entry.Lock.ToString());
        }
        if (LockAllRotation) {
            command.AddParam(true.ToString());
        } else {
            command.AddParam(entry.LockRotation.ToString());
        }
        if (TutorialAll) {
            command.AddParam(true.ToString());
        } else {
            command.AddParam(entry.IsTutorialObject.ToString());
        }
        gameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(command);

        if (string.IsNullOrEmpty(entry.FocusKey) == false) {
            TerrainObject terrainObject = gameInstance.Game.World.GetTerrainObject(new WorldLoc(entry.LocX, entry.LocY));
            tutorialMgr.AddFocusLoc(entry.FocusKey, new WorldLoc(entry.LocX, entry.LocY), terrainObject);
        }

        _lastTime = Time.time;
        _currEntry++;
    }
}
