
/*
 * Terrain object with no behaviour of its own beyond TerrainObject.
 */
namespace LanleVo.Simulation
{
    class WODeco : TerrainObject
    {
        public WODeco() { }
    }
}
