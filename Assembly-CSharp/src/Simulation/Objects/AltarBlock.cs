/*
 * Holds one altar slot's good with its key, beat count and offset. SetGood either places a good,
 * giving it this owner and slot with a linear move, or, when passed null, releases the current
 * one.
 */
namespace LanleVo.Simulation
{
    public class AltarBlock
    {
        public string GoodKey;
        public Good Good { get; private set; }
        public int BeatsForSlot;
        public WorldLoc Offset;

        public void SetGood(Good good, WorldObject owner, int slot)
        {
            if (good == null)
            {
                Assert.Test(Good != null);
                Assert.Test(Good.Owner == owner);
                Assert.Test(Good.Slot == slot);

                Good.ClearOwner();
                Good = null;
            }
            else
            {
                Assert.Test(Good == null);
                Assert.Test(good.Owner == null);

                Good = good;
                Good.SetOwner(owner, slot, MoveType.Linear, 0.2f, 0.0f);
            }
        }
    }
}
