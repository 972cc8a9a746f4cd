/*
 * Holds an original integer plus the modifiers registered on it by Modifier.AddModifier, each
 * paired with the terrain object that owns it. GetCurrValue folds every live modifier into one
 * addend and one factor and drops entries whose owner is no longer alive. Only OrigValue is saved,
 * so registered modifiers are absent after loading until AddModifier is called again.
 */
#region


using System.Collections.Generic;

#endregion

namespace LanleVo.Simulation {
    public class ValueModifiable {

        /// <summary>
        /// Stays null while no modifiers are registered, which lets GetCurrValue return OrigValue
        /// without allocating.
        /// </summary>
        private List<ValueModifierEntry> _modifierEntries;

        private class ValueModifierEntry {
            public ValueModifierEntry(TerrainObject terrainObject, Modifier modifier) {
                TerrainObject = terrainObject;
                Modifier = modifier;
            }

            public TerrainObject TerrainObject { get; private set; }
            public Modifier Modifier { get; private set; }
        }

        public ValueModifiable(Serializer serializer) {
            OrigValue = serializer.GetInt();
        }

        public ValueModifiable(int origValue) {
            OrigValue = origValue;
        }

        public int OrigValue { get; private set; }

        public void Save(Serializer serializer) {
            serializer.Add(OrigValue);
        }

        public int GetCurrValue(World world, int playerIndex, WorldLoc loc = null, int cycleIncrement = 0) {
            if (_modifierEntries == null) {
                return OrigValue;
            }

            // Dead entries are collected and removed after the loop, because removing from the
            // list inside the foreach would break the enumerator.
            List<ValueModifierEntry> toRemove = null;
            float addend = 0f;
            float factor = 1f;
            foreach (ValueModifierEntry me in _modifierEntries) {
                // a little sanity testing for whether the object which created the modifier is still around
                if (me.TerrainObject.WorldObjectState != WorldObjectState.Alive) {
                    // remove this modifier
                    if (toRemove == null) {
                        toRemove = new List<ValueModifierEntry>();
                    }
                    toRemove.Add(me);
                } else {
                    me.Modifier.ModifyValue(world, me.TerrainObject, playerIndex, loc, cycleIncrement, ref addend, ref factor);
                }
            }

            if (toRemove != null) {
                foreach (ValueModifierEntry me in toRemove) {
                    _modifierEntries.Remove(me);
                }
                // An emptied list is set back to null so later calls take the fast path.
                if (_modifierEntries.Count == 0) {
                    _modifierEntries = null;
                }
            }

            // Example: OrigValue 10, factor 1.5 and addend 2 give 17. Negative results are clamped
            // to 0, and the cast truncates, so 12.5 becomes 12.
            var result = (OrigValue*factor) + addend;
            if (result < 0f) {
                result = 0f;
            }
            return (int)result;
        }

        public void AddModifier(TerrainObject terrainObject, Modifier modifier) {
            if (_modifierEntries == null) {
                _modifierEntries = new List<ValueModifierEntry>();
            }
            _modifierEntries.Add(new ValueModifierEntry(terrainObject, modifier));
        }
    }
}
