/*
 * Named negative ObjectID values; Init starts processing only for IDs of zero or more.
 */
namespace LanleVo.Simulation
{
    public class WorldObjectID
    {
        public const int Automatic = -3;
        public const int AutomaticDynamic = -2;
        public const int Unassigned = -1;
    }
}
