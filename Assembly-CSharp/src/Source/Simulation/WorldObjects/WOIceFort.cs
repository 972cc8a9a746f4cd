/*
 * Tracks a fortress guarded by ice towers. AddTower records each tower's object and location and
 * raises MaxHealth, and the fort counts as satisfied once the number of satiated towers equals
 * MaxHealth. A locked fort opens with a fixed key, and opening it also unlocks every tower found
 * at the stored locations. On clients, each tower state change re-checks satisfaction and sends a
 * boss-defeat request to the server. Save and Load keep health, boss, defeat and lock state and
 * the tower locations, but not the tower objects, so Towers is empty after loading.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    class WOIceFort : TerrainObject
    {
        /// <summary>
        /// -1 means no player has unlocked the fort.
        /// </summary>
        private int _unlockingPlayer = -1;

        /// <summary>
        /// Only AddTower and OnIceTotemStateChange add to this list; Load replaces it with an empty
        /// one.
        /// </summary>
        private List<WOIceTower> Towers = new List<WOIceTower>();
        /// <summary>
        /// Saved locations that Unlock uses to find the towers through the world grid.
        /// </summary>
        private List< WorldLoc > _towerLocs = new List<WorldLoc>();

        public int MaxHealth { get; private set; }
        public string Boss { get; set; }
        public bool IsDefeated { get; set; }

        // Unlock
        public bool IsLocked { get; set; }

        /// <summary>
        /// Subtracts one from MaxHealth for each satiated tower and is true only at exactly zero; a
        /// MaxHealth of 0 is never satisfied. Example: MaxHealth 3 with 3 satiated towers gives
        /// true, but 4 satiated entries give -1 and false.
        /// </summary>
        public bool IsSatisfied()
        {
            if(MaxHealth == 0){
                return false;
            }

            int remainingHealth = MaxHealth;
            foreach (WOIceTower totem in Towers)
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

        public string UnlocksWith() {
            return "wo_spirit_key";
        }

        /// <summary>
        /// Exact, case-sensitive comparison with the key from UnlocksWith.
        /// </summary>
        public bool CanUnlock(string key) {
            if (key == UnlocksWith()) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each stored location must hold a terrain object keyed "wo_icetotem", because the cast to
        /// WOIceTower depends on it.
        /// </summary>
        public void Unlock(Game game, int playerIndex) {
            IsLocked = false;
            _unlockingPlayer = playerIndex;
            Assert.Test(Towers != null, "Towers != null");

            foreach (WorldLoc wl in _towerLocs) {
                TerrainObject to = game.World.GetTerrainObject(wl);
                Assert.Test(to != null, "to != null");
                Assert.Test(to.WODesc.Key == "wo_icetotem");
                ((WOIceTower)to).Unlock();
            }
        }

        /// <summary>
        /// Keeps Towers, _towerLocs and MaxHealth in step, one entry each per call, so a tower
        /// added twice counts twice.
        /// </summary>
        public void AddTower(WOIceTower tower)
        {
            if (Towers == null) {
                Towers = new List<WOIceTower>();
                _towerLocs = new List<WorldLoc>();
            }
            Towers.Add(tower);
            _towerLocs.Add(tower.Loc);
            MaxHealth += 1;
        }

        /// <summary>
        /// Adds an unknown tower by ObjectID without changing _towerLocs or MaxHealth. The defeat
        /// request is sent only off the server and outside score updates, with the location
        /// truncated to ints.
        /// </summary>
        public void OnIceTotemStateChange(WOIceTower tower, Game game)
        {
            if (Towers.Find(t => t.ObjectID == tower.ObjectID) == null)
            {
                Towers.Add(tower);
            }

            if (game != null && !game.IsScoreUpdater && !game.WorldObjectsMgr.IsServer && IsSatisfied())
            {
                Globals.GameInstance.SendServerRequest(new SRSBossDefeat((int)Loc.X, (int)Loc.Y));
            }
        }

        /// <summary>
        /// The unlocking player always counts as helping. Otherwise a player helped if any tower's
        /// slot-0 good records a contribution from them.
        /// </summary>
        public bool DidPlayerHelp(int playerIndex)
        {
            if(playerIndex == _unlockingPlayer){
                return true;
            }
            foreach (WOIceTower tower in Towers)
            {
                Good good = tower.GetGood(0);
                if (good != null && good.DidPlayerContribute(playerIndex))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A defeated fort has no creep radius.
        /// </summary>
        public override int GetCreepRadius()
        {
            if (IsDefeated)
            {
                return 0;
            }

            return base.GetCreepRadius();
        }

        /// <summary>
        /// Returns the stored list itself, so a caller's changes to it affect Unlock and Save.
        /// </summary>
        public List<WorldLoc> GetIceTotemLocs(){
            return _towerLocs;
        }

        /// <summary>
        /// The write order here must match the read order in Load.
        /// </summary>
        public override void Save(Serializer serializer)
        {
            base.Save(serializer);

            serializer.Add(MaxHealth);

            serializer.Add (Boss);
            serializer.Add (IsDefeated);

            serializer.Add (IsLocked);
            serializer.Add (_unlockingPlayer);
            serializer.Add (_towerLocs.Count);
            foreach (WorldLoc t in _towerLocs) {
                serializer.Add (t.X);
                serializer.Add (t.Y);
            }
        }

        public override void Load(Serializer serializer, World world, MapDesc mapDesc)
        {
            base.Load(serializer, world, mapDesc);
            // Each later field is read only when the save version is new enough. Older saves fall
            // back to "boss_frost", an unlocked fort and no tower locations.
            if (serializer.SaveVersion >= SaveVersion.IceFortressFirstSave)
            {
                MaxHealth = serializer.GetInt();
                Towers = new List<WOIceTower>();
            }

            if (serializer.SaveVersion >= SaveVersion.IceFortsAdded) {
                Boss = serializer.GetString();
                IsDefeated = serializer.GetBoolean();
            } else {
                Boss = "boss_frost";
            }

            if (serializer.SaveVersion >= SaveVersion.AddedIceFortLocking) {
                IsLocked = serializer.GetBoolean();
                // Saves before MinibossUnlockInfo leave _unlockingPlayer at -1.
                if (serializer.SaveVersion >= SaveVersion.MinibossUnlockInfo)
                {
                    _unlockingPlayer = serializer.GetInt();
                }
                if (serializer.SaveVersion >= SaveVersion.AddedIceFortLocking2) {
                    int count = serializer.GetInt();
                    _towerLocs = new List<WorldLoc>();
                    Towers = new List<WOIceTower>();
                    for (int i = 0; i < count; i++) {
                        // Read as floats, matching the X and Y values Save writes.
                        float tempX = serializer.GetFloat();
                        float tempY = serializer.GetFloat();
                        WorldLoc tempLoc = new WorldLoc(tempX, tempY);
                        _towerLocs.Add(tempLoc);
                    }
                } else {
                    _towerLocs = new List<WorldLoc>();
                }
            } else {
                IsLocked = false;
                _towerLocs = new List<WorldLoc>();
            }
        }

    }
}
