/*
 * Tracks which player, if any, is collecting this item, using the road dynamic object on its
 * terrain cell. BeginProcessing registers three callbacks with the world-object manager, each
 * under its own processing type. The begin-cycle callback clears the collector, and the craft
 * callback records the player index of the first dynamic object on the road connector at the cell.
 * The end-of-day callback notices when the collector has lapsed. Listeners fire each time a
 * collector is recorded and once when collection lapses. SetLoc keeps the cached grid cell in step
 * with Loc. Save and Load persist the location, or mark the object dead when it has none.
 */
namespace LanleVo.Simulation
{
  public class CollectableObject : WorldObject
  {
    private TerrainObjectGridCell _toCell;

    private event OnCollectionChanged OnCollectionChanged;

    public CollectableObject()
    {
    }

    public void AddOnCollectionChangedHandler(OnCollectionChanged onCollectionChanged)
    {
      OnCollectionChanged += onCollectionChanged;
    }

    public void TriggerOnCollectionChangedHandler()
    {
      if (OnCollectionChanged != null)
      {
        OnCollectionChanged(this);
      }
    }

    /// <summary>
    /// A value of -1 means no collector. _collectingPlayer is reset at every begin-cycle, while
    /// _lastCollectingPlayer holds the value seen at the previous end-of-day so that changes can be
    /// detected.
    /// </summary>
    private int _collectingPlayer = -1;
    private int _lastCollectingPlayer = -1;

    public bool WasPickedUp()
    {
      return (_collectingPlayer >= 0);
    }

    public bool IsCollectedByPlayer(Game game, int playerIndex)
    {
      Assert.Test(playerIndex >= 0, "playerIndex >= 0");
      return playerIndex == _collectingPlayer;
    }

    public override void BeginProcessing(Game game)
    {
      game.WorldObjectsMgr.AddToProcessingList(this, ProcessCollect, ProcessingType.Craft, 1);
      game.WorldObjectsMgr.AddToProcessingList(this, ProcessBeginCycle, ProcessingType.BeginCycle, 1);
      game.WorldObjectsMgr.AddToProcessingList(this, ProcessEndCycle, ProcessingType.EndDayCycle, 1);
    }

    private void ProcessCollect(Game game)
    {
      TerrainObject to = _toCell.TerrainObject;
      if(to == null)
        return;

      if(to is WORoad)
      {
        WORoad roadObj = (WORoad)to;
        // Only the first dynamic object on the road's connector is considered.
        DynamicObject dynObj = roadObj.MovementConnect.CurrDynaObjects[0];
        if(dynObj != null)
        {
		  _collectingPlayer = dynObj.PlayerIndex;
          TriggerOnCollectionChangedHandler();
        }
      }
    }

    private void ProcessBeginCycle(Game game)
    {
      _collectingPlayer = -1;
    }

    private void ProcessEndCycle(Game game)
    {
      // Listeners fire here only when the collector changes to none. For example, last 2 and now
      // -1 fires; a following -1 does not, because both values already match.
      if(_lastCollectingPlayer != _collectingPlayer)
      {
        _lastCollectingPlayer = _collectingPlayer;
        if(_collectingPlayer < 0)
        {
          TriggerOnCollectionChangedHandler();
        }
      }
    }

    public override void SetLoc(World world, WorldLoc value)
    {
      if(value == null)
      {
        Loc = null;
        _toCell = null;
      }
      else
      {
        Loc = value.Clone();
        _toCell = world.TerrainObjectGrid.GetCellFromLoc(Loc.X, Loc.Y);
      }
    }

    public override void Die(Game game)
    {
      if(WorldObjectState == WorldObjectState.DeadAndDone)
        return;

      SetLoc(game.World, null);
      base.Die(game);
    }

    public int XPForPlayer(Game game, int playerIndex, bool assumeFutureWin = false)
    {
      return 0;
    }

    public override void Save(Serializer serializer)
    {
      base.Save(serializer);
      if(Loc != null)
      {
        serializer.Add(true);
        serializer.Add(Loc.X);
        serializer.Add(Loc.Y);
      }
      else
      {
        serializer.Add(false);
      }
    }

    public override void Load(Serializer serializer, World world, MapDesc mapDesc)
    {
      base.Load(serializer, world, mapDesc);
      bool hasLoc = serializer.GetBoolean();
      if(!hasLoc)
      {
        SetLoc(world, null);
        WorldObjectState = WorldObjectState.DeadAndDone;
        return;
      }
      float locX = serializer.GetFloat();
      float locY = serializer.GetFloat();
      WorldLoc loc = new WorldLoc(locX, locY);
      SetLoc(world, loc);
    }
  }
}
