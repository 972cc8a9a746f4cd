/*
 * Action that creates a terrain object of a named resource at a location for a player, run both on
 * clients and on the server. On the server, DoAction fills in a missing creation cycle and a
 * placeholder object ID before calling PlaceResource, then records the ID and cycle the created
 * object actually received. Clients instead store a clone of the player's currency set and place
 * with whatever ID and cycle the action carries. When the server's copy arrives,
 * FixupUsingServerAction gives the client-made object the server's ID and cycle. UndoAction picks
 * the object up again only if the object at the location still has the same ID. Save and Load
 * handle location, resource key, metadata, ID, cycle and override in the same order.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    /// <summary>
    /// Represents the placing of an object.
    /// </summary>
    internal class PlayerActionPlaceResource : PlayerAction
    {
        /// <summary>
        /// Never null after construction: the player constructor substitutes a default, Load builds
        /// a fresh one, and Save asserts it is set.
        /// </summary>
        private WorldObjectMetadata _metadata;
        /// <summary>
        /// Set by DoAction. FixupUsingServerAction and UndoAction read it, so they depend on
        /// DoAction having run on this instance.
        /// </summary>
        private TerrainObject _objectCreated;
        /// <summary>
        /// Set only by the constructors and not serialized, so it does not travel with the action.
        /// The parameterless constructor sets it false.
        /// </summary>
        private readonly bool _isSetToPending;
        private int _objectID = WorldObjectID.Unassigned;
        /// <summary>
        /// -1 means no creation cycle yet; on the server any negative value is replaced with the
        /// current game cycle.
        /// </summary>
        private int _cycleCreated = -1;
        /// <summary>
        /// Applied only in edit mode and only when greater than -2; the default -1 passes that
        /// test.
        /// </summary>
        private int _playerIndexOverride = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayerActionPlaceResource"/> class.
        /// </summary>
        /// <param name="player">Player.</param>
        /// <param name="loc">Loc.</param>
        /// <param name="resource">Name of world object to be created.</param>
        public PlayerActionPlaceResource(Player player, WorldLoc loc, string resource, WorldObjectMetadata metadata, bool pending, int playerIndexOverride)
            : base(player)
        {
            Loc = loc.Clone();
            Resource = resource;
            _metadata = metadata;
            _isSetToPending = pending;
            _playerIndexOverride = playerIndexOverride;
            // If no metadata, for now internally give us a default rotation.
            if (_metadata == null)
            {
                _metadata = new WorldObjectMetadata() { Rotation = 2 };
            }
        }

        public PlayerActionPlaceResource()
        {
            _isSetToPending = false;
        }

        public WorldLoc Loc { get; private set; }

        public string Resource { get; private set; }

        public override void BuildDebugDictionary(Dictionary<string, string> dictionary)
        {
            base.BuildDebugDictionary(dictionary);
            dictionary["Loc"] = string.Format("({0},{1})", Loc.X, Loc.Y);
            dictionary["Resource"] = Resource;
        }

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            serializer.Add(Loc.X);
            serializer.Add(Loc.Y);
            serializer.Add(Resource);
            Assert.Test(_metadata != null);
            _metadata.Save(serializer);
            serializer.Add(_objectID);
            serializer.Add(_cycleCreated);
            serializer.Add(_playerIndexOverride);
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            float x = serializer.GetFloat();
            float y = serializer.GetFloat();
            Loc = new WorldLoc(x, y);
            Resource = serializer.GetString();
            _metadata = new WorldObjectMetadata();
            _metadata.Load(serializer);
            _objectID = serializer.GetInt();
            _cycleCreated = serializer.GetInt();
            _playerIndexOverride = serializer.GetInt();
        }

        public override WorldObject WorldObject { get { return _objectCreated; } }

        public bool MayAffectScore { get { return true; } }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.Place; }
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get
            {
                // SetToPending is added only for actions built with pending set to true; otherwise
                // 0 contributes no flag.
                return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.SendImmediateToServer | PlayerActionProcessingFlag.ImmediateClientProcess |
                    (_isSetToPending ? PlayerActionProcessingFlag.SetToPending : 0);
            }
        }

        protected virtual bool FromSnapshot
        {
            get { return false; }
        }

        public override void FixupUsingServerAction(Game game, PlayerAction serverActionRaw)
        {
            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null, "player != null");

            PlayerActionPlaceResource serverAction = serverActionRaw as PlayerActionPlaceResource;
            Assert.Test(serverAction != null, "serverAction != null");
            // The server's copy must carry a real ID and cycle; its own DoAction enforces both
            // with the assertions after placement.
            Assert.Test(serverAction._objectID >= 0, "serverAction._objectID >= 0");
            Assert.Test(serverAction._cycleCreated >= 0, "serverAction._cycleCreated >= 0");

            Assert.Test(_objectCreated != null, "_objectCreated != null");
            // The local object must still be unassigned, so an object can be fixed up only once.
            Assert.Test(_objectCreated.ObjectID == WorldObjectID.Unassigned, "_objectCreated.ObjectID == WorldObjectID.Unassigned");

            _objectCreated.FixupObject(game, serverAction._objectID, serverAction._cycleCreated, true);
            // On clients, OnPlacedByPlayer runs here because DoAction calls it only on the
            // server-authorized path.
            _objectCreated.OnPlacedByPlayer(game, player);
        }

        public override void UndoAction(Game game)
        {
            var player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null, "null player");

            var to = game.World.GetTerrainObject(Loc);
            // Comparing object IDs stops undo from removing a different object now at the
            // location. With no object there, or a different ID, undo does nothing.
            var wasRegularPlacement = to != null && to.ObjectID == _objectCreated.ObjectID;

            if (wasRegularPlacement)
            {
                Assert.Test(to.WODesc.Key == _objectCreated.WODesc.Key, "Place Undo: to.WODesc.Key == _objectCreated.WODesc.Key");
                player.PickupResource(game, Loc);
            }
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null, "player != null");

            if (IsServerAuthorized)
            {
                // An existing cycle, such as one read by Load, is kept; only a missing one is
                // filled in.
                if (_cycleCreated < 0)
                {
                    _cycleCreated = game.GameCycle;
                }
                // A negative ID is replaced with -3 before placement. The assertion after
                // placement then requires the created object to report a non-negative ID.
                if (_objectID < 0)
                {
                    _objectID = -3;
                }
            }
            else
            {
                // Client path: a clone of the player's currency set is stored on the action before
                // the placement runs.
                CurrencySet = player.CurrencySetPlayer.Clone();
            }

            _objectCreated = player.PlaceResource(game, Loc, Resource, _metadata, _objectID, _cycleCreated);

            Assert.Test(_objectCreated != null, "_objectCreated != null");

            // In edit mode, an override of -1 or higher reassigns the object's player index; -2 or
            // lower keeps the owner set by PlaceResource. For example, the default -1 is applied.
            if (game.IsEditMode && _playerIndexOverride > -2)
            {
                _objectCreated.OverridePlayerIndex(_playerIndexOverride);
            }

            // The object's actual ID and cycle are copied back so Save sends them. The server's
            // copy then supplies them to FixupUsingServerAction on clients.
            _objectID = _objectCreated.ObjectID;
            _cycleCreated = _objectCreated.CycleCreated;
            if (IsServerAuthorized)
            {
                Assert.Test(_objectID >= 0, "_objectID >= 0");
                Assert.Test(_cycleCreated >= 0, "_cycleCreate >= 0");

                // During a tutorial, the server also runs the drop routine when the object's
                // GameObject has a WOPrefabPlacement component.
                if (game.IsTutorial && _objectCreated.GameObject != null && _objectCreated.GameObject.GetComponent<WOPrefabPlacement>())
                {
                    _objectCreated.GameObject.GetComponent<WOPrefabPlacement>().DoDropRoutine();
                }
                _objectCreated.OnPlacedByPlayer(game, player);
            }
            else if (!isRollback && _objectCreated.GameObject != null && _objectCreated.GameObject.GetComponent<WOPrefabPlacement>())
            {
                // On clients the drop routine runs only for a fresh placement, not when the action
                // is re-run during rollback.
                _objectCreated.GameObject.GetComponent<WOPrefabPlacement>().DoDropRoutine();
            }
        }

        protected virtual bool RunDubiousCurrencyCheck()
        {
            return true;
        }

        public override bool CanDoAction(Game game)
        {
            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null);

            // FromSnapshot is forwarded so the snapshot subclass can be checked differently;
            // failure text ends up in FailureReason.
            bool ok = player.CanPlaceResource(game, Loc, Resource, false, FromSnapshot, delegate(string failReason) { FailureReason = failReason; });
            return ok;
        }
    }
}
