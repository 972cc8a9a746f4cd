/*
 * Declares nine empty internal classes that have no members or behavior.
 */
using PlayerIOClient;
using UnityEngine;

namespace LanleVo.Simulation
{
    class ModifierModifyValueOfGoodByPercent { }
    class ModifierModifyNumTicksInMoveCycleByPercent { }
    class ModifierModifyCostByPercent { }
    class ModifierModifyCreepRadiusByPercent { }
    class ModifierIncreaseGameLengthInHours { }
    class ModifierIncreaseMaxHarvests { }
    class ModifierIncreaseGold { }
    class ModifierUnlockTutorialVillage { }
    class ModifierSetHarvestable { }
}
