/*
 * Boolean setting with an original and a current value. ModifyBySet overwrites the current value
 * and Reset restores the original. Save writes only OrigValue, so after loading the current value
 * equals the original.
 */
#region


#endregion

namespace LanleVo.Simulation {
    public class ValueModifiableByBoolean {

        public ValueModifiableByBoolean() {
            // for config instances
            OrigValue = false;
            CurrValue = OrigValue;
        }

        public ValueModifiableByBoolean(Serializer serializer) {
            OrigValue = serializer.GetBoolean();
            CurrValue = OrigValue;
        }

        public ValueModifiableByBoolean(bool origValue) {
            OrigValue = origValue;
            CurrValue = OrigValue;
        }

        public bool OrigValue { get; private set; }
        public bool CurrValue { get; private set; }

        public void Save(Serializer serializer) {
            serializer.Add(OrigValue);
        }

        public void Reset() {
            CurrValue = OrigValue;
        }

        /// <summary>
        /// The last call wins; earlier sets leave no trace.
        /// </summary>
        public void ModifyBySet(bool value) {
            CurrValue = value;
        }

        public void ModifyBySetInverse(bool value) {
            Assert.Test(false);
        }
    }
}
