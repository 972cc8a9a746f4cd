/*
 * A terrain object with no behaviour beyond TerrainObject.
 */
namespace LanleVo.Simulation
{
    public class WOTotem : TerrainObject
    {
        public WOTotem ()
        {
        }
    }
}
