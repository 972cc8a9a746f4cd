/*
 * Tutorial step that watches one ant, found through the focus location named by AntFocusLoc. Begin
 * resolves that focus location and, if one is given, the DestFocusLoc destination. Process then
 * does nothing until an ant object is present and applies the rule picked by ActionType. The rule
 * either completes the step when the ant has moved or reached a cell, or installs or clears the
 * ant's DeathHandler. The installed handler sends a dying ant to the destination's movement
 * connection.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;

[Serializable]
public class TutorialEventAntAction : TutorialEvent
{
    public enum ActionTypeEnum
    {
        PauseOnEmerge,
        PauseAtExplicitLoc,
        PauseAtFocusKey,
        TeleportOnDeath,
        ClearTeleportOnDeath
    }
    [UsedImplicitly]
    public string FocusLocKey;
    [UsedImplicitly]
    public bool PauseOnEmerge;
    [UsedImplicitly]
    public bool PauseAtLoc;
    /// <summary>
    /// Cell checked by PauseAtExplicitLoc. DoOffsetLocFixups shifts it.
    /// </summary>
    [UsedImplicitly]
    public int PauseLocX;
    [UsedImplicitly]
    public int PauseLocY;
    [UsedImplicitly]
    public string AntFocusLoc;
    [UsedImplicitly]
    public string DestFocusLoc;
    [UsedImplicitly]
    public ActionTypeEnum ActionType;
    /// <summary>
    /// -1 keeps the rotation the ant has when the handler is installed. Any other value is applied
    /// as given.
    /// </summary>
    [UsedImplicitly]
    public int AntTeleportRotation = -1;
    /// <summary>
    /// Resolved in Begin. It is null when no focus location has a matching key.
    /// </summary>
    private TutorialMgrFocusLoc _activeFocusLoc;
    private TutorialMgrFocusLoc _activeDestFocusLoc;

    public override string GetAutoDescription()
    {
        return String.Format("Ant Action: {0} FocusKey: {1}  DestFocusLoc: {2} ExplicitLoc ({3}, {4}) ",
            ActionType, AntFocusLoc, DestFocusLoc, PauseLocX, PauseLocY);
    }

    public override void DoOffsetLocFixups(int offsetX, int offsetY)
    {
        base.DoOffsetLocFixups(offsetX, offsetY);
        PauseLocX += offsetX;
        PauseLocY += offsetY;
    }

    public override void Begin(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        base.Begin(gameInstance, tutorialMgr);
        // Find returns the first matching entry. If nothing matches, Process returns early on
        // every call and the step never completes.
        _activeFocusLoc = tutorialMgr.FocusLocs.Find(loc => loc.Key == AntFocusLoc);
        if (!String.IsNullOrEmpty(DestFocusLoc))
        {
            _activeDestFocusLoc = tutorialMgr.FocusLocs.Find(loc => loc.Key == DestFocusLoc);
        }
    }

    public override void Process(GameInstance gameInstance, TutorialMgr tutorialMgr)
    {
        if (_activeFocusLoc == null)
        {
            return;
        }

        WOAnt ant = _activeFocusLoc.WorldObject as WOAnt;

        if (ant == null)
        {
            return;
        }

        switch (ActionType)
        {
            case ActionTypeEnum.PauseOnEmerge:
                // Completes once the ant has moved at all.
                if (ant.HasMoved)
                {
                    this.HasCompleted = true;
                }
                break;
            case ActionTypeEnum.PauseAtExplicitLoc:
                // Compares by cell, using a location built from PauseLocX and PauseLocY.
                if (ant.Loc != null && ant.Loc.IsSameCell(new WorldLoc(PauseLocX, PauseLocY)))
                {
                    this.HasCompleted = true;
                }
                break;
            case ActionTypeEnum.PauseAtFocusKey:
                // Without a resolved destination this rule never completes the step.
                if (_activeDestFocusLoc == null)
                {
                    return;
                }
                else
                {
                    if (ant.Loc != null && ant.Loc.IsSameCell(_activeDestFocusLoc.Loc))
                    {
                        this.HasCompleted = true;
                    }
                }
                break;
            case ActionTypeEnum.TeleportOnDeath:
                // Installs a handler only if the ant has none. While another handler is set, this
                // rule waits and does not complete.
                if (ant.DeathHandler == null)
                {
                    // The rotation is captured now, so later changes to the ant's rotation do not
                    // affect the teleport.
                    int currRotation = AntTeleportRotation;
                    if (AntTeleportRotation == -1)
                    {
                        currRotation = ant.Rotation;
                    }
                    
                    // Teleports only if the destination's WorldObject is a TerrainObject with a
                    // MovementConnect. The handler returns false in every case, including when no
                    // teleport happens.
                    ant.DeathHandler = (a) =>
                    {
                        if (_activeDestFocusLoc != null)
                        {
                            TerrainObject to = _activeDestFocusLoc.WorldObject as TerrainObject;
                            if (to != null && to.MovementConnect != null)
                            {
                                a.SetLocation(to.MovementConnect, gameInstance.Game.GameTicks);
                                a.SetRotation(gameInstance.Game.World, currRotation);
                            }
                        }
                        
                        return false;
                    };
                    this.HasCompleted = true;
                }
                break;
            case ActionTypeEnum.ClearTeleportOnDeath:
                // Clears any handler on the ant, including one this step did not set, and
                // completes at once.
                ant.DeathHandler = null;
                this.HasCompleted = true;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
