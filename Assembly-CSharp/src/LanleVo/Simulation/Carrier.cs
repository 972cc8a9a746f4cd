namespace LanleVo.Simulation
{
    /// <summary>
    /// Marks the world objects that carry goods (ants, altars, stations, stores, towers).
    /// </summary>
    internal interface Carrier
    {
    }
}
