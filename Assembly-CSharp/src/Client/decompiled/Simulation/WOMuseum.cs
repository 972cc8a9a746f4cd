/*
 * Declares a terrain object type that adds nothing to its base class.
 */
namespace LanleVo.Simulation
{
  internal class WOMuseum : TerrainObject
  {
    public WOMuseum()
    {
    }
  }
}
