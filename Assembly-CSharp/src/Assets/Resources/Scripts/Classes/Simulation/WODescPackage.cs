/*
 * Keeps the descriptions of one key by player index and chooses a default for lookups with no
 * player-specific entry. It serializes as the key, a count and then each description, and the
 * Serializer constructor rebuilds it through AddWODesc.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation {
    // All descriptions of one world object key: the default one (PlayerIndex -1) and those made for a single player.
    public class WODescPackage {
        private readonly Dictionary<int, WODesc> _woDescByPlayerIndex = new Dictionary<int, WODesc>();
        private WODesc _defaultWODesc;

        public WODescPackage(string key) {
            Key = key;
        }

        public WODescPackage(Serializer serializer) {
            Key = serializer.GetString();
            int numDescs = serializer.GetInt();
            for (int i = 0; i < numDescs; i++) {
                AddWODesc(new WODesc(serializer));
            }
        }

        public string Key { get; private set; }

        public string Type {
            get { return _defaultWODesc.Type; }
        }

        public int Tier {
            get { return _defaultWODesc.Tier; }
        }

        public void AddWODesc(WODesc woDesc) {
            Assert.Test(woDesc.Key == Key, "WODesc " + woDesc.Key + " added to package " + Key);
            _woDescByPlayerIndex[woDesc.PlayerIndex] = woDesc;
            // The first description added becomes the default until one with a negative
            // PlayerIndex arrives and takes over; Type and Tier read the default, so at least one
            // description must have been added.
            if (_defaultWODesc == null || woDesc.PlayerIndex < 0) {
                _defaultWODesc = woDesc;
            }
        }

        public WODesc GetWODesc(int playerIndex) {
            WODesc woDesc;
            return _woDescByPlayerIndex.TryGetValue(playerIndex, out woDesc) ? woDesc : _defaultWODesc;
        }

        public Dictionary<int, WODesc> GetCurrentWODescsDictionary() {
            // A copy, so callers can change it without touching the package.
            return new Dictionary<int, WODesc>(_woDescByPlayerIndex);
        }

        public void Save(Serializer serializer) {
            serializer.Add(Key);
            serializer.Add(_woDescByPlayerIndex.Count);
            // Only the dictionary is saved; on load, AddWODesc chooses the default again from the
            // saved entries.
            foreach (WODesc woDesc in _woDescByPlayerIndex.Values) {
                woDesc.Save(serializer);
            }
        }
    }
}
