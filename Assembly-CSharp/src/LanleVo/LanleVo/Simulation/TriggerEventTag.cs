using PlayerIOClient;

namespace LanleVo.Simulation
{
    /// <summary>
    /// Describes a tagged object or Worldloc.
    /// </summary>
    public class TriggerEventTag
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerEventTag"/> class.
        /// </summary>
        public TriggerEventTag(string tag, WorldLoc loc)
        {
            Tag = tag;
            Loc = loc.Clone();
            WorldObject = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerEventTag"/> class.
        /// </summary>
        public TriggerEventTag(string tag, WorldObject worldObject)
        {
            Tag = tag;
            Loc = worldObject.Loc == null ? null : worldObject.Loc.Clone();
            WorldObject = worldObject;
        }

        public string Tag { get; private set; }
        public WorldLoc Loc { get; private set; }
        public WorldObject WorldObject { get; private set; }
    }
}
