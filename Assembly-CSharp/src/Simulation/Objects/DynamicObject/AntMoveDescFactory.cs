/*
 * Pools AntMoveDesc instances on a stack held by a singleton that is created on first access.
 * GetMoveDesc pops a recycled descriptor or allocates a new one, then overwrites all its data;
 * ReleaseMoveDesc pushes one back. A descriptor must not be used after release, because a later
 * GetMoveDesc may hand it out again.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
  public class AntMoveDescFactory
  {
    private static AntMoveDescFactory _instance;
    private readonly Stack<AntMoveDesc> _stack = new Stack<AntMoveDesc>();

    private AntMoveDescFactory()
    {
    }

    public static AntMoveDescFactory Instance
    {
      get
      {
        if(_instance == null)
        {
          _instance = new AntMoveDescFactory();
        }
        return _instance;
      }
    }

    public static AntMoveDesc GetMoveDesc(int stackLevel, int rotation, float xLoc, 
      float yLoc, float moveTiming, float startTime, bool jumpSwap, bool isAppearance, bool useAnim)
    {
      AntMoveDesc retval;
      if(Instance._stack.Count > 0)
        retval = Instance._stack.Pop();
      else
        retval = new AntMoveDesc();

      retval.SetData(stackLevel, rotation, xLoc, yLoc, moveTiming, startTime, jumpSwap, isAppearance, useAnim);
      return retval;
    }

    public static void ReleaseMoveDesc(AntMoveDesc desc)
    {
      Instance._stack.Push(desc);
    }
  }
}
