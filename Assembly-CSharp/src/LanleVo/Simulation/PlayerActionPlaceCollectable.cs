/*
 * Action that creates a collectable object of a named resource at a placement location, using the
 * same server ID and cycle scheme as resource placement. The constructor snaps the requested point
 * to the resource description's placement location at once, so Loc is already adjusted when the
 * action is saved or sent. CanDoAction rejects a location that already holds a collectable or any
 * terrain object. DoAction creates the object through the world-object manager, positions it and
 * copies back its ID and cycle. FixupUsingServerAction later gives a client-made object the
 * server's ID and cycle.
 */
using System.Collections.Generic;


namespace LanleVo.Simulation
{
    /// <summary>
    /// Represents the placing of an object.
    /// </summary>
    internal class PlayerActionPlaceCollectable : PlayerAction
    {
        /// <summary>
        /// Set by DoAction and read by FixupUsingServerAction and WorldObject; null before DoAction
        /// runs.
        /// </summary>
        private CollectableObject _objectCreated;
        private readonly bool _isSetToPending;
        private int _objectID = WorldObjectID.Unassigned;
        private int _cycleCreated = -1;
        /// <summary>
        /// The default of 2 stays in place for the parameterless constructor until Load overwrites
        /// it.
        /// </summary>
        private int _rotation = 2;
        private int _playerIndexOverride = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayerActionPlaceCollectable"/> class.
        /// </summary>
        /// <param name="player">Player.</param>
        /// <param name="loc">Loc.</param>
        /// <param name="resource">Name of world object to be created.</param>
        public PlayerActionPlaceCollectable(Player player, Game game, WorldLoc loc, string resource, int rotation, bool pending, int playerIndexOverride)
            : base(player)
        {
            Resource = resource;
            _rotation = rotation;
            _isSetToPending = pending;
            _playerIndexOverride = playerIndexOverride;

            // This runs last because GetPlacementLoc reads Resource and PlayerIndex. PlayerIndex
            // comes from the base constructor, and Resource is set above.
            Loc = GetPlacementLoc(game, loc);
        }

        public PlayerActionPlaceCollectable()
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
            // Order is x, y, resource, ID, cycle, rotation, override, and Load reads the same
            // order. Unlike resource placement, no metadata block is written.
            serializer.Add(_objectID);
            serializer.Add(_cycleCreated);
            serializer.Add(_rotation);
            serializer.Add(_playerIndexOverride);
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            float x = serializer.GetFloat();
            float y = serializer.GetFloat();
            Loc = new WorldLoc(x, y);
            Resource = serializer.GetString();
            _objectID = serializer.GetInt();
            _cycleCreated = serializer.GetInt();
            _rotation = serializer.GetInt();
            _playerIndexOverride = serializer.GetInt();
        }

        public override WorldObject WorldObject { get { return _objectCreated; } }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.PlaceCollectable; }
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get
            {
                return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.SendImmediateToServer | PlayerActionProcessingFlag.ImmediateClientProcess |
                    (_isSetToPending ? PlayerActionProcessingFlag.SetToPending : 0);
            }
        }

        public override void FixupUsingServerAction(Game game, PlayerAction serverActionRaw)
        {
            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null, "player != null");

            PlayerActionPlaceCollectable serverAction = serverActionRaw as PlayerActionPlaceCollectable;
            Assert.Test(serverAction != null, "serverAction != null");
            // The server's copy must carry a real ID and cycle; its own DoAction asserts both
            // after creation.
            Assert.Test(serverAction._objectID >= 0, "serverAction._objectID >= 0");
            Assert.Test(serverAction._cycleCreated >= 0, "serverAction._cycleCreated >= 0");

            Assert.Test(_objectCreated != null, "_objectCreated != null");
            Assert.Test(_objectCreated.ObjectID == WorldObjectID.Unassigned, "_objectCreated.ObjectID == WorldObjectID.Unassigned");

            // Unlike resource placement, no OnPlacedByPlayer call follows the fixup.
            _objectCreated.FixupObject(game, serverAction._objectID, serverAction._cycleCreated, true);
        }

        /// <summary>
        /// Computes the location of the placement based on the world object, and the rotation of it (when dragging).
        /// </summary>
        /// <param name="game">Game.</param>
        /// <param name="loc">Loc.</param>
        /// <returns>The placement location.</returns>
        private WorldLoc GetPlacementLoc(Game game, WorldLoc loc)
        {
            // The action's own PlayerIndex is used for the description lookup. An unknown key
            // trips the assertion instead of yielding a fallback location.
            WODesc wo = game.Config.WODescMgr.GetWODesc(Resource, PlayerIndex);
            Assert.Test(wo != null);
            WorldLoc placementLoc = wo.GetPlacementLocation(loc, game.World.XSize, game.World.YSize);
            return placementLoc;
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null, "player != null");


            // On the server, a missing cycle becomes the current game cycle and a negative ID
            // becomes -3 before creation; clients pass the carried values through.
            if (IsServerAuthorized)
            {
                if (_cycleCreated < 0)
                {
                    _cycleCreated = game.GameCycle;
                }
                if (_objectID < 0)
                {
                    _objectID = -3;
                }
            }

            // The as cast gives null for a resource that is not a CollectableObject, which the
            // next assertion catches.
            _objectCreated = game.WorldObjectsMgr.CreateWorldObject(game.World, game.Config, Resource, null, PlayerIndex, _objectID, _cycleCreated, false, false, false, false) as CollectableObject;

            Assert.Test(_objectCreated != null, "_objectCreated != null");

            _objectCreated.SetLoc(game.World, Loc);

            // Copying back the assigned ID and cycle lets Save send them. On the server, the
            // assertions below require both to be non-negative.
            _objectID = _objectCreated.ObjectID;
            _cycleCreated = _objectCreated.CycleCreated;
            if (IsServerAuthorized)
            {
                Assert.Test(_objectID >= 0, "_objectID >= 0");
                Assert.Test(_cycleCreated >= 0, "_cycleCreate >= 0");
            }
        }

        public override bool CanDoAction(Game game)
        {
            Player player = game.GetPlayerByIndex(PlayerIndex);
            Assert.Test(player != null);

            // A collectable already at Loc blocks placement first, then any terrain object does,
            // so a collectable can only go where there is neither.
            CollectableObject existingCollectable = game.World.GetCollectableObject(Loc);
            if (existingCollectable != null)
            {
                FailureReason = "Collectible Object already here";
                return false;
            }

            var existingTerrainObject = game.World.GetTerrainObject(Loc);
            if (existingTerrainObject != null)
            {
                FailureReason = "Placed on non-legal object";
                return false;
            }

            return true;
        }
    }
}
