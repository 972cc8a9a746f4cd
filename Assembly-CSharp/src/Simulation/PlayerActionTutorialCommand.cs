/*
 * Carries a scripted tutorial command and its string arguments, and applies them to the game when
 * the action runs. Save writes the command and arguments and Load reads them back in the same
 * order. DoAction switches on the command, reads the arguments that case expects by position, and
 * changes game, config or player state. A case whose argument count does not match is skipped, an
 * argument that fails to parse leaves its setting unchanged, and an unrecognised command throws.
 * PlaceHarvestable is the helper that puts a terrain object on the map for the command of the same
 * name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanleVo.Simulation
{
    public class PlayerActionTutorialCommand : PlayerAction
    {
        /// <summary>
        /// Chooses how the SetSpells command treats the editor inventory override list. Enum.Parse
        /// reads the mode from the first argument, so that text must match a member name.
        /// </summary>
        public enum SetSpellsType
        {
            Replace,
            Add,
            Subtract
        }

        private CommandType _command;
        /// <summary>
        /// Arguments in a command-specific order; each case in DoAction reads them by index.
        /// </summary>
        private List<string> _params = new List<string>();
        /// <summary>
        /// Object ID passed to CreateWorldObject. It starts at -3 and takes the ID of each object
        /// PlaceHarvestable creates. It is not part of Save or Load.
        /// </summary>
        int _objectID = -3;

        public PlayerActionTutorialCommand(Player player, CommandType command) : base(player)
        {
            _command = command;
        }

        /// <summary>
        /// Leaves the command at its default and the argument list empty; Load fills both.
        /// </summary>
        public PlayerActionTutorialCommand()
        {

        }

        /// <summary>
        /// Writes the base data, then the command as an int, the argument count and each argument.
        /// Load must read them in exactly this order.
        /// </summary>
        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            serializer.Add((int) _command);
            serializer.Add(_params.Count);
            foreach (var param in _params)
            {
                serializer.Add(param);
            }
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            _command = (CommandType) serializer.GetInt();
            var count = serializer.GetInt();
            // Loading replaces any arguments added earlier; the count only presizes the list.
            _params = new List<string>(count);
            for (var i = 0; i < count; i++)
            {
                var param = serializer.GetString();
                _params.Add(param);
            }
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.TutorialCommand; }
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get { return PlayerActionProcessingFlag.ServerRelayToClients; }
        }

        /// <summary>
        /// Appends in call order, so callers must add arguments in the positions the command reads.
        /// For example, PlaceHarvestable expects x, y, rotation, key, locked, rotationLocked,
        /// isTutorialObject.
        /// </summary>
        public void AddParam(string param)
        {
            _params.Add(param);
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
            // The action must carry server authorization and name an existing player; SetGold and
            // SetSpells change that player.
            Assert.Test(IsServerAuthorized);
            var player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null);
            switch (_command)
            {
                case CommandType.SetInfiniteDay:
                    // Expects exactly one argument, a bool string; bool.TryParse accepts "true" or
                    // "True" alike.
                    if (_params.Count == 1)
                    {
                        var result = false;
                        if (bool.TryParse(_params[0], out result))
                        {
                            game.SetInfiniteDay(result);
                        }
                    }
                    break;
                case CommandType.ResetCycle:
                    // Takes no arguments; any that were added are ignored.
                    game.IncrementCycleResetCounter();
                    break;
                case CommandType.SetCycleLengths:
                    if (_params.Count == 2)
                    {
                        var dayLength = 0;
                        var nightLength = 0;
                        // Both values must parse or neither is applied. For "600" and "300" the
                        // config override receives 600 and 300.
                        if (int.TryParse(_params[0], out dayLength) && int.TryParse(_params[1], out nightLength))
                        {
                            game.Config.OverrideNumTicksInCycle(dayLength, nightLength);
                        }
                    }
                    break;
                case CommandType.SetSpeed:
                    if (_params.Count == 1)
                    {
                        int speed = 0;
                        if (int.TryParse(_params[0], out speed))
                        {
                            game.SpeedMultiplier = speed;
                        }
                    }
                    break;
                case CommandType.PauseCycle:
                    if (_params.Count == 1)
                    {
                        bool pause = false;
                        if (bool.TryParse(_params[0], out pause))
                        {
                            game.Paused = pause;
                        }
                    }
                    break;
                case CommandType.PlaceHarvestable:
                    // Needs exactly seven arguments. The key at index 3 is used as given, every
                    // other argument must parse, and if any fails nothing is placed.
                    if (_params.Count == 7)
                    {
                        int x = 0;
                        int y = 0;
                        int rotation = 0;
                        string key = _params[3];
                        bool locked = false;
                        bool rotationLocked = false;
                        bool isTutorialObject = false;

                        if (int.TryParse(_params[0], out x)
                            && int.TryParse(_params[1], out y)
                            && int.TryParse(_params[2], out rotation)
                            && bool.TryParse(_params[4], out locked)
                            && bool.TryParse(_params[5], out rotationLocked)
                            && bool.TryParse(_params[6], out isTutorialObject))
                        {
                            var loc = new WorldLoc(x,y);
                            PlaceHarvestable(game, key, loc, rotation, locked, rotationLocked, isTutorialObject);
                        }
                    }
                    break;
                case CommandType.PauseAtCycle:
                    // Needs at least two arguments, and anything past the second is ignored. The
                    // cycle and the speed are parsed separately, so a valid speed still applies
                    // when the cycle fails, and the reverse.
                    if (_params.Count > 1)
                    {
                        int cycle = 0;
                        if (int.TryParse(_params[0], out cycle))
                        {
                            game.SetPauseCycle(cycle);
                        }

                        int speed = 1;
                        if (int.TryParse(_params[1], out speed))
                        {
                            game.SpeedMultiplier = speed;
                        }
                    }
                    break;
                case CommandType.SetGold:
                    if (_params.Count == 1)
                    {
                        int newGold = 0;
                        if (int.TryParse(_params[0], out newGold))
                        {
                            // Replaces the player's currency set with a fresh one that holds only
                            // the parsed gold, rather than adding to the old set.
                            var newCurrencySet = new CurrencySetPlayer();
                            newCurrencySet.AddActualGold(newGold);
                            player.SetCurrencySet(newCurrencySet);
                        }
                    }
                    break;
                case CommandType.ClearPostLoadObjects:
                    game.WorldObjectsMgr.ClearAllPostLoadObjects(game);
                    break;
                case CommandType.SetSpells:
                    if (_params.Count > 0)
                    {
                        // Argument 0 is the mode, and Enum.Parse throws if it names no
                        // SetSpellsType member. Arguments from index 1 on are the entries, so with
                        // only the mode given, Replace empties the list and the other modes change
                        // nothing.
                        SetSpellsType replaceAddOrSubtract = (SetSpellsType)Enum.Parse(typeof (SetSpellsType), _params[0]);
                        // The override list is created on first use so every mode can work on it.
                        if (game.EditorGameOverrides.InventoryOverrides == null)
                        {
                            game.EditorGameOverrides.InventoryOverrides = new List<string>();
                        }
                        switch (replaceAddOrSubtract)
                        {
                            case SetSpellsType.Replace:
                                game.EditorGameOverrides.InventoryOverrides.Clear();
                                for (int i = 1; i < _params.Count; i++)
                                {
                                    game.EditorGameOverrides.InventoryOverrides.Add(_params[i]);
                                }
                                // Each mode increments the player's ChangeCounter after editing
                                // the list, even when no entry changed.
                                player.ChangeCounter++;
                                break;
                            case SetSpellsType.Add:
                                for (int i = 1; i < _params.Count; i++)
                                {
                                    // Add appends without checking, so an entry can appear more
                                    // than once.
                                    game.EditorGameOverrides.InventoryOverrides.Add(_params[i]);
                                }
                                player.ChangeCounter++;
                                break;
                            case SetSpellsType.Subtract:
                                for (int i = 1; i < _params.Count; i++)
                                {
                                    // List.Remove drops only the first matching entry for each
                                    // argument and skips entries that are not present.
                                    game.EditorGameOverrides.InventoryOverrides.Remove(_params[i]);
                                }
                                player.ChangeCounter++;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    break;
                default:
                    // A command without a case here throws ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// No check is made here; DoAction itself skips arguments that do not match.
        /// </summary>
        public override bool CanDoAction(Game game)
        {
            return true;
        }

        /// <summary>
        /// Creates the terrain object named by key for the owner of the creep cell at loc, or for
        /// this action's player when the cell has no owner (-1). It then positions the object if
        /// its footprint fits. Nothing is created when the cell lookup returns null. If the
        /// footprint is blocked, the new object is marked DeadAndDone instead of being placed.
        /// </summary>
        void PlaceHarvestable(Game game, string key, WorldLoc loc, int rotation, bool locked, bool lockedRotation, bool isTutorialObject)
        {
            CreepGridCell cell = game.World.CreepGrid.GetCell((int)loc.X, (int)loc.Y);
            if (cell == null)
            {
                return;
            }
            int playerIndex = cell.PlayerIndex;
            if (playerIndex == -1)
            {
                playerIndex = PlayerIndex;
            }
            var to = game.WorldObjectsMgr.CreateWorldObject(game.World, game.Config, key, null, playerIndex, _objectID, 0, false, isTutorialObject, true, false) as TerrainObject;
            if (to == null)
            {
                return;
            }
            // Keeps the new object's ID for the next CreateWorldObject call made by this instance.
            _objectID = to.ObjectID;
            var woDesc = to.WODesc;
            // The descriptor converts the requested location into a placement position using the
            // world size. That position, not loc, is checked and used.
            var position = woDesc.GetPlacementLocation(loc, game.World.XSize, game.World.YSize);
            if (!game.World.CanPlaceTerrainObject(woDesc.XS, woDesc.YS, position))
            {
                to.WorldObjectState = WorldObjectState.DeadAndDone;
                return;
            }
            to.SetLoc(game.World, position);
            to.SetRotation(game.World, rotation);
            to.SetLocked(locked);
            to.SetLockedRotation(lockedRotation);

            // An object with a creep radius forces an immediate creep grid update, so the grid
            // reflects it right away.
            if (to.CreepRadius != 0)
            {
                game.World.CreepGrid.NeedsUpdate = true;
                game.World.CreepGrid.Update(game);
            }

            // The drop routine runs only if the object has a GameObject carrying a
            // WOPrefabPlacement component.
            if (to.GameObject != null && to.GameObject.GetComponent<WOPrefabPlacement>() != null)
            {
                to.GameObject.GetComponent<WOPrefabPlacement>().DoDropRoutine();
            }
        }
    }
}
