namespace LanleVo.Simulation
{
  public abstract class DynamicObject : WorldObject
  {
    private int _lastMoveTick = -1;
    private int _stackLevel;

    protected DynamicObject()
    {
      ObjectRenderHeight = 0.0f;
      StackLevel = 0;
    }

    public bool PendingMove { get; protected set; }

    public MovementConnector PrevConnector { get; set; }

    public MovementConnector CurrConnector { get; private set; }

    public MovementConnector SavedCurrConnector { get; set; }

    public MovementConnector NextConnector { get; protected set; }

    public MovementConnector NextNextConnector { get; protected set; }

    /// <summary>
    /// A move count. SetLocation increments this so the game can know if we've advanced from one move to the next.
    /// </summary>
    public int MoveCounter { get; protected set; }

    public DynamicObject CycleMarker { get; set; }

    public float ObjectRenderHeight { get; set; }

    public override WorldLoc Loc
    {
      get
      {
        if(CurrConnector == null)
          return null;
        return CurrConnector.Loc;
      }
      protected set
      {
        Assert.Test(false, "Loc set called on DynamicObject directly");
      }
    }

    public bool NeedsAnimationProcess { get; set; }

    // For the game's representation: 0 == ground levelVal, 1 is above the trucks, 
    // etc. Trucks will have value of 1, except when loading/unloading. 
    // Ants value can vary.
    public int StackLevel
    {
      get { return _stackLevel; }
      set
      {
        if (_stackLevel != value)
        {
          NeedsAnimationProcess = true;
        }
        PrevStackLevel = _stackLevel;
        _stackLevel = value;
      }
    }

    public int PrevStackLevel { get; private set; }

    public void SetLastMoveTick(int gameTicks)
    {
      _lastMoveTick = gameTicks;
    }

    public bool HasMovedThisTick(int gameTicks)
    {
      return (_lastMoveTick == gameTicks);
    }

    public bool HasSwapped()
    {
      if(PrevConnector == null)
        return false;

      if(PrevConnector.GetDynamicWithPrevConnector(CurrConnector) != null)
      {
        return true;
      }
      return false;
    }

    public bool ShouldDoJumpSwap()
    {
      if(PrevConnector == null)
        return false;

      if(StackLevel != PrevStackLevel)
        return false;

      if(!WODesc.CanJump)
        return false;

      DynamicObject jumper = PrevConnector.GetDynamicWithPrevConnector(CurrConnector);
      if(jumper == null)
      {
        return false;
      }

      // we have a jump swap
      // the trailing one stays in place.
      // the leading one hops over.


      if(jumper.StackLevel != StackLevel)
      {
        return false;
      }

      if(jumper.PrevStackLevel != PrevStackLevel)
      {
        return PrevStackLevel > 0;
      }

      if(!jumper.WODesc.CanJump)
        return true;

      // Both jump!

      // The order makes no difference and they would both play the rotation animation continuously.
      // We need one to rotate first so the animations will play in the correct order.
      return Rotation > jumper.Rotation;
    }

    public virtual bool HasProcessedMove(int currGameTick)
    {
      return true;
    }

    public override void Die(Game game)
    {
      ClearLocation();
      WorldObjectState = WorldObjectState.DeadAndDone;
    }

    public void Rotate(World world)
    {
      int rotation = Rotation;
      rotation -= 1;
      if(rotation < 0)
        rotation = 3;
      SetRotation(world, rotation);
    }

    public void ClearLocation()
    {
      PendingMove = false;
      if(CurrConnector != null)
      {
        CurrConnector.RemoveDynamicObject(this);
      }
      PrevConnector = CurrConnector;
      CurrConnector = null;
      NeedsAnimationProcess = true;
    }

    public void SetLocation(MovementConnector connector, int gameTicks)
    {
      PendingMove = false;
      PrevConnector = CurrConnector;
      if(CurrConnector != null)
      {
        CurrConnector.RemoveDynamicObject(this);
        NeedsAnimationProcess = true;
      }
      CurrConnector = connector;
      connector.AddDynamicObject(this, gameTicks);
      MoveCounter++;
    }
  }
}
