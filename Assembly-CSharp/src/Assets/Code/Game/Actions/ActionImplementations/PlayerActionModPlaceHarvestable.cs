/*
 * Server-issued action that drops a harvestable terrain object, named by a description key, at a
 * point in the world. CanDoAction only checks that the issuing player is an active human. DoAction
 * looks up the description, snaps the point to that description's placement location within the
 * world size, then creates and positions the object. An unknown key, an occupied location, or a
 * created object that is not a TerrainObject each end DoAction without changing the world.
 */
using System;


namespace LanleVo.Simulation
{
    public class PlayerActionModPlaceHarvestable : PlayerAction
    {
        private string _key;
        private float _x, _y;

        public PlayerActionModPlaceHarvestable(Player player, string key, float x, float y)
            : base(player)
        {
            _key = key;
            _x = x;
            _y = y;
        }

        public PlayerActionModPlaceHarvestable()
        {

        }

        public override bool CanDoAction(Game game)
        {
            Player player = game.GetPlayerByIndex(PlayerIndex);
            if (player == null || !player.IsActiveHuman)
            {
                this.FailureReason = "Not a valid player";
                return false;
            }
            return true;
        }

        public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get
            {
                return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ServerInitiatedOnly;
            }
        }

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            // A null key is written as an empty string, so Save never writes null for the key.
            serializer.Add(_key ?? String.Empty);
            serializer.Add(_x);
            serializer.Add(_y);
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            _key = serializer.GetString();
            _x = serializer.GetFloat();
            _y = serializer.GetFloat();
        }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.ModPlaceHarvestable; }
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);
			Assert.Test(this.IsServerAuthorized);

            // The place-collectable action passes its own PlayerIndex as this second argument;
            // this lookup passes -1 instead, and a null result means nothing is placed.
            WODesc wo = game.Config.WODescMgr.GetWODesc(_key, -1);
            if (wo == null)
            {
                return;
            }

            WorldLoc loc = new WorldLoc(_x, _y);
            // The raw x,y is replaced by the description's placement location for this world size.
            // The occupancy check below uses that adjusted location, not the original point.
            loc = wo.GetPlacementLocation(loc, game.World.XSize, game.World.YSize);
            TerrainObject existingObj = game.World.GetTerrainObject(loc);
            if (existingObj != null)
            {
                return;
            }

            // Compared with the collectable call, the player-index argument is -1, the object ID
            // -3 and the cycle 0. The as cast yields null for a non-TerrainObject, which stops the
            // action.
            TerrainObject newObj = game.WorldObjectsMgr.CreateWorldObject(game.World, game.Config, wo.Key, null, -1, -3, 0, false, false, false, false) as TerrainObject;
            if (newObj == null)
            {
                return;
            }

            newObj.SetLoc(game.World, loc);
        }
    }
}
