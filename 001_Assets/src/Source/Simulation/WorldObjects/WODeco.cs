using KGFUtils.Settings;

namespace LanleVo.Simulation
{
    class WODeco : TerrainObject
    {
        public WODeco() { }
    }
}
