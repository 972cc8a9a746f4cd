/*
 * Integer setting scaled by percentages. A float accumulator carries unrounded results, so
 * repeated changes compound without rounding drift, and CurrValue is the rounded view. Only the
 * original is saved, so a loaded value starts reset.
 */
namespace LanleVo.Simulation {
    public class ValueModifiableByPercent {
        private readonly int _origValue;
        /// <summary>
        /// Unrounded running value; CurrValue is always derived from it after a change.
        /// </summary>
        private float _floatValue;

        public ValueModifiableByPercent(ValueModifiableByPercent other) {
            _origValue = other._origValue;
            CurrValue = other.CurrValue;
            _floatValue = other._floatValue;
        }

        public ValueModifiableByPercent(Serializer serializer) {
            _origValue = serializer.GetInt();
            CurrValue = _origValue;
            _floatValue = _origValue;
            Reset();
        }

        public ValueModifiableByPercent(int origValue) {
            _origValue = origValue;
            Reset();
        }

        public int CurrValue { get; private set; }

        public void Save(Serializer serializer) {
            serializer.Add(_origValue);
        }

        public void Reset() {
            CurrValue = _origValue;
            _floatValue = _origValue;
        }

        /// <summary>
        /// percent is the whole multiplier, so 150 means times 1.5. From 10: 150 gives 15; another
        /// 150 gives 22.5, which rounds to even as 22; a third gives 33.75, shown as 34.
        /// </summary>
        public void ModifyByPercent(int percent) {
            _floatValue = _floatValue * percent / 100f;
            CurrValue = (int)System.Math.Round((double)_floatValue);
        }
    }
}
