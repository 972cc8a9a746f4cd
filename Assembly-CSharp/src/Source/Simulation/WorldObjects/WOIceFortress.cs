/*
 * Holds a fortress's totem list and a health count equal to its number of totems; the fortress is
 * defeated once every counted totem is satiated. Totems join through AddTotem or
 * OnIceTotemStateChange, and the latter asks the server, from a client, to record the boss defeat.
 * Only MaxHealth and Boss are saved, so Totems is empty after loading.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    class WOIceFortress : TerrainObject
    {
        public List<WOIceTower> Totems = new List<WOIceTower>();
        public int MaxHealth { get; private set; }
        public string Boss { get; set; }

        /// <summary>
        /// Recounts MaxHealth from every WOIceTower in the world that resolves to this fortress and
        /// has a location; Totems is left unchanged.
        /// </summary>
        public void FixupOnEditSave(Game game)
        {
            List<WorldObject> TotemObjects = game.WorldObjectsMgr.AllWorldObjects.FindAll(wo => wo is WOIceTower && (wo as WOIceTower).GetIceFortress(game) == this);
            MaxHealth = 0;
            foreach (WorldObject w in TotemObjects)
            {
                if (w.Loc != null)
                {
                     MaxHealth += 1;
                }
            }
        }

        /// <summary>
        /// Subtracts one from MaxHealth for each satiated totem and is true only at exactly zero; a
        /// MaxHealth of 0 never counts as defeated.
        /// </summary>
        public bool IsDefeated()
        {
            if(MaxHealth == 0){
                return false;
            }

            int remainingHealth = MaxHealth;
            foreach (WOIceTower totem in Totems)
            {
                if (totem.IsSatiated())
                {
                    remainingHealth--;
                }
            }

            if (remainingHealth == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds one totem and one point of MaxHealth per call, so adding the same totem twice
        /// counts it twice.
        /// </summary>
        public void AddTotem(WOIceTower tower)
        {
            if (Totems == null)
            {
                Totems = new List<WOIceTower>();
            }
            Totems.Add(tower);
            MaxHealth += 1;
        }

        /// <summary>
        /// An unknown totem is added by ObjectID without raising MaxHealth. The defeat request goes
        /// out only from a game that is neither the server nor a score updater.
        /// </summary>
        public void OnIceTotemStateChange(WOIceTower tower, Game game)
        {
            if (Totems.Find(t => t.ObjectID == tower.ObjectID) == null)
            {
                Totems.Add(tower);
            }

            if (game != null && !game.IsScoreUpdater && !game.WorldObjectsMgr.IsServer && IsDefeated())
            {
                Globals.GameInstance.SendServerRequest(new SRSBossDefeat((int) Loc.X, (int) Loc.Y));
            }
        }

        /// <summary>
        /// True if any totem's slot-0 good records a contribution from the player.
        /// </summary>
        public bool DidPlayerHelp(int playerIndex)
        {
            foreach (WOIceTower tower in Totems)
            {
                Good good = tower.GetGood(0);
                if (good != null && good.DidPlayerContribute(playerIndex))
                {
                    return true;
                }
            }
            return false;
        }

        public override void Save(Serializer serializer)
        {
            base.Save(serializer);

            serializer.Add(MaxHealth);

            serializer.Add (Boss);
        }

        public override void Load(Serializer serializer, World world, MapDesc mapDesc)
        {
            base.Load(serializer, world, mapDesc);
            if (serializer.SaveVersion >= SaveVersion.IceFortressFirstSave)
            {
                MaxHealth = serializer.GetInt();
                Totems = new List<WOIceTower>();
            }

            // Saves without a boss field load an empty Boss, which FixupBoss can fill later.
            if (serializer.SaveVersion >= SaveVersion.AddedBossToIceFortress) {
                Boss = serializer.GetString();
            } else {
                Boss = "";
            }
        }

        /// <summary>
        /// Fills only a null or empty Boss, so a loaded name is never overwritten.
        /// </summary>
        public void FixupBoss(string boss) {
            if (string.IsNullOrEmpty(Boss)) {
                Boss = boss;
            }
        }
    }
}
