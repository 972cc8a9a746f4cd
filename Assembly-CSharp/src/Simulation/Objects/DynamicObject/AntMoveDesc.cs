/*
 * A mutable descriptor for one ant move: stack level, rotation, target coordinates, timing, and
 * flags for jump-swap, appearance and animation use. SetData overwrites every property in one
 * call, so instances can be reused from AntMoveDescFactory's pool. Clone builds a fresh copy
 * through the same path. Equality and hashing cover all nine properties, and floats are compared
 * exactly.
 */
using System;

namespace LanleVo.Simulation
{
  [Serializable]
  public class AntMoveDesc
  {
    // construction

    public AntMoveDesc()
    {
    }

    // properties

    public int StackLevel { get; set; }
    public int Rotation { get; set; }
    public float XLoc { get; set; }
    public float YLoc { get; set; }
    public float MoveTiming { get; set; }
    public float StartTime { get; set; }
    public bool JumpSwap { get; set; }
    public bool IsAppearance { get; set; }
    public bool UseAnim { get; set; }

    // methods

    public void SetData(int stackLevel, int rotation, float xLoc, float yLoc, float moveTiming, float startTime, bool jumpSwap, bool isAppearance, bool useAnim)
    {
      // All nine properties are overwritten, so a pooled instance keeps no leftover values from
      // its previous use.
      StackLevel = stackLevel;
      Rotation = rotation;
      XLoc = xLoc;
      YLoc = yLoc;
      MoveTiming = moveTiming;
      StartTime = startTime;
      JumpSwap = jumpSwap;
      IsAppearance = isAppearance;
      UseAnim = useAnim;
    }

    public AntMoveDesc Clone()
    {
      AntMoveDesc newDesc = new AntMoveDesc();
      newDesc.SetData(StackLevel, Rotation, XLoc, YLoc, MoveTiming, StartTime, JumpSwap, IsAppearance, UseAnim);
      return newDesc;
    }

    #region Equals

    public bool Equals(AntMoveDesc other)
    {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      // Floats use float.Equals, which treats NaN as equal to NaN. This keeps Equals consistent
      // with GetHashCode.
      return other.StackLevel == StackLevel && other.Rotation == Rotation && other.XLoc.Equals(XLoc) && other.YLoc.Equals(YLoc) && other.MoveTiming.Equals(MoveTiming) && other.StartTime.Equals(StartTime) && other.JumpSwap.Equals(JumpSwap) && other.IsAppearance.Equals(IsAppearance) && other.UseAnim.Equals(UseAnim);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof (AntMoveDesc)) return false;
      return Equals((AntMoveDesc) obj);
    }

    public override int GetHashCode()
    {
      // This is a multiply-by-397 then xor mix over all nine properties. unchecked lets the
      // products wrap instead of throwing when overflow checking is on.
      unchecked
      {
        int result = StackLevel;
        result = (result*397) ^ Rotation;
        result = (result*397) ^ XLoc.GetHashCode();
        result = (result*397) ^ YLoc.GetHashCode();
        result = (result*397) ^ MoveTiming.GetHashCode();
        result = (result*397) ^ StartTime.GetHashCode();
        result = (result*397) ^ JumpSwap.GetHashCode();
        result = (result*397) ^ IsAppearance.GetHashCode();
        result = (result*397) ^ UseAnim.GetHashCode();
        return result;
      }
    }

    #endregion
  }
}
