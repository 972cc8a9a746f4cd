/*
 * Describes one scheduled move of a good: its owning world object, a slot index, a move type, and
 * two timing values. Equality compares the owner by reference and the other fields by value. Clone
 * shares the same Owner reference, so only the descriptor itself is new.
 */
using System;

namespace LanleVo.Simulation
{
  [Serializable]
  public class GoodMoveDesc
  {

    public GoodMoveDesc(WorldObject owner, int slot, MoveType moveType, float moveTiming, float startTime)
    {
      Owner = owner;
      Slot = slot;
      MoveType = moveType;
      MoveTiming = moveTiming;
      StartTime = startTime;
    }

	public WorldObject Owner { get; set; }

	public int Slot { get; set; }
    public MoveType MoveType { get; set; }
    public float MoveTiming { get; set; }
    public float StartTime { get; set; }

    #region Equals

    public GoodMoveDesc Clone()
    {
      return new GoodMoveDesc(Owner, Slot, MoveType, MoveTiming, StartTime);
    }

    public bool Equals(GoodMoveDesc other)
    {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      return ReferenceEquals(other.Owner, Owner) && other.Slot == Slot && other.MoveType == MoveType && other.MoveTiming.Equals(MoveTiming) && other.StartTime.Equals(StartTime);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      // The exact type check means a subclass instance never equals a GoodMoveDesc.
      if (obj.GetType() != typeof (GoodMoveDesc)) return false;
      return Equals((GoodMoveDesc) obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        int result = (int)MoveType;
        // The owner is hashed through its ObjectID rather than its own hash, and a null owner
        // counts as 0. Descriptors that are equal share one owner reference and so hash the same.
        int ownerHash = (Owner != null) ? Owner.ObjectID : 0;
        result = (result * 397) ^ ownerHash;
        result = (result * 397) ^ Slot;
        result = (result * 397) ^ MoveTiming.GetHashCode();
        result = (result * 397) ^ StartTime.GetHashCode();
        return result;
      }
    }

    #endregion
  }
}
