/*
 * A collectable object subtype that adds nothing beyond CollectableObject.
 */
namespace LanleVo.Simulation
{
  class COXpStar : CollectableObject
  {
    public COXpStar()
    {
    }
  }
}
