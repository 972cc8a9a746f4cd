/*
 * Integer setting with an original and a current value, where the current value moves by adding or
 * subtracting and Reset restores the original. Only OrigValue is saved, so loading puts the
 * current value back at the original.
 */
#region


#endregion

namespace LanleVo.Simulation {
    public class ValueModifiableByAddition {

        /// <summary>
        /// CurrValue is not set here and so stays at its default of 0.
        /// </summary>
        public ValueModifiableByAddition() {
            // for config instances
            OrigValue = 0;
        }

        public ValueModifiableByAddition(Serializer serializer) {
            OrigValue = serializer.GetInt();
            CurrValue = OrigValue;
        }

        public ValueModifiableByAddition(int origValue) {
            OrigValue = origValue;
            CurrValue = OrigValue;
        }

        public int OrigValue { get; private set; }
        public int CurrValue { get; private set; }

        public void Save(Serializer serializer) {
            serializer.Add(OrigValue);
        }

        public void Reset() {
            CurrValue = OrigValue;
        }

        public void ModifyByAddition(int value) {
            CurrValue += value;
        }

        /// <summary>
        /// Undoes a matching ModifyByAddition call with the same amount.
        /// </summary>
        public void ModifyByAdditionInverse(int value) {
            CurrValue -= value;
        }
    }
}
