/*
 * Declares contracts for gold queries, slotted good storage, ant pickup and dropoff, and
 * property-name lookup of modifiable values.
 */
namespace LanleVo.Simulation
{
    public interface CurrencySet
    {
        int GetGold();
        int GetGoldModified(int playerIndex);
    }

    internal interface GoodContainer
    {
        Good GetGood(int slot);
        void SetGood(Good good, int slot);
        void ClearGoods();
        int NumGoodSlots { get; }
    }

    internal interface GoodDropoff
    {
        /// <summary>
        /// Returns a DropoffResult rather than a bool, so a dropoff can also answer StopMovement.
        /// </summary>
        DropoffResult Dropoff(Game game, WOAnt ant);
        int DropoffPriority { get; }
    }

    internal interface GoodPickup
    {
        bool Pickup(Game game, WOAnt ant);
    }

    public interface ModifiableProvider
    {
        ValueModifiable GetValueModifiable(string propertyName);
    }
}
