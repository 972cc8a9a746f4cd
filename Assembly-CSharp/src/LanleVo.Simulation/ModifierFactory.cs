/*
 * Declares a public class with only an empty parameterless constructor.
 */
#region


#endregion

namespace LanleVo.Simulation {
    public class ModifierFactory {

        public ModifierFactory() {
        }
    }
}
