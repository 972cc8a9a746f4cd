/*
 * Plain data holder for a location, a rotation and a key.
 */
namespace LanleVo.Simulation
{
    public class TerrainObjectSnapshot
    {
        public WorldLoc Loc;
        public int Rotation;
        public string WOKey;
    }
}
