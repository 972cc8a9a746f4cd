/*
 * Server-issued action that marks an ice fort at a location as defeated and destroys its totems.
 * CanDoAction only checks that the terrain object at FortLoc is a WOIceFort, and DoAction asserts
 * the same. DoAction sets IsDefeated, then visits each totem location the fort reports. It calls
 * Die only on an object whose description key is "wo_icetotem"; empty locations and other objects
 * are skipped. FortLoc is saved and loaded through WorldLoc's own Save and Load.
 */
namespace LanleVo.Simulation
{
    internal class PlayerActionMinibossDefeated : PlayerAction
    {
        public PlayerActionMinibossDefeated()
        {
        }

        public PlayerActionMinibossDefeated(WorldLoc fortLoc)
        {
            FortLoc = fortLoc.Clone();
        }

        public WorldLoc FortLoc { get; private set; }

        public override PlayerActionType ActionType
        {
            get { return PlayerActionType.DefeatMiniboss; }
        }

       public override PlayerActionProcessingFlag PlayerActionProcessingFlags
        {
            get { return PlayerActionProcessingFlag.ServerRelayToClients | PlayerActionProcessingFlag.ServerInitiatedOnly; }
        }

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            FortLoc.Save(serializer);
        }

        public override void Load(Serializer serializer)
        {
            base.Load(serializer);
            FortLoc = new WorldLoc();
            FortLoc.Load(serializer);
        }

        public override void DoAction(Game game, bool isRollback)
        {
            base.DoAction(game, isRollback);

            var to = game.World.GetTerrainObject(FortLoc);
            var fort = to as WOIceFort;

            Assert.Test(fort != null, "fort != null");

            fort.IsDefeated = true;

            foreach(var totemLoc in fort.GetIceTotemLocs())
            {
                to = game.World.GetTerrainObject(totemLoc);
                if(to != null && to.WODesc.Key == "wo_icetotem")
                {
                    to.Die(game);
                }
            }
        }

        public override bool CanDoAction(Game game)
        {
            var to = game.World.GetTerrainObject(FortLoc);
            return to is WOIceFort;
        }
    }
}
