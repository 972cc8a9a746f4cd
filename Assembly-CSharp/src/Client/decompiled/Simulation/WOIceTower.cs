/*
 * Models a tower that accepts one requested good from ants and reports each delivery to a linked
 * ice fortress or ice fort, which it finds through a map location tag. Dropoff checks readiness
 * and the requested good, moves the ant's top good into the tower's single slot, notifies the
 * linked structure and starts a beat countdown. ProcessBeats, run on the craft schedule, ends that
 * countdown in Transferred, or in a Resetting period that empties the slot after a failed
 * transfer. Each cycle begin clears the good and the delivering player, and both cycle begin and
 * cycle end return the tower to AcceptingInput. The tag, requested good and lock flag persist
 * through the editor and game serializers.
 */
using System;
using System.Text;
using UnityEngine;

namespace LanleVo.Simulation
{
  internal class WOIceTower : TerrainObject, GoodContainer, Carrier, GoodDropoff, GoodPickup
  {
    /// <summary>
    /// Both SetIceFortress and SetIceFort write this one tag, and both lookups resolve it, so a
    /// tower links to a single location.
    /// </summary>
    private string _iceFortressLocTag;
    /// <summary>
    /// Filled lazily by GetIceFortress and left null until that lookup finds a fortress.
    /// </summary>
    private WOIceFortress _iceFortress;
    private WOIceFort _iceFort;
    private Good _good;
    /// <summary>
    /// Read by ProcessBeats to choose between Resetting and Transferred when a transfer countdown
    /// ends.
    /// </summary>
    private bool _failedTransfer;

    public WOIceTower()
    {
      this.TransferState = LanleVo.Simulation.TransferState.AcceptingInput;
    }

    public int DropoffPriority => 3;

    /// <summary>
    /// Beats left in the current transfer or reset; ProcessBeats lowers it by one per call and acts
    /// only on the call that reaches zero.
    /// </summary>
    public int TransferBeats { get; private set; }

    public TransferState TransferState { get; private set; }

    public string DesiredGood { get; private set; }

    public bool IsLocked { get; private set; }

    public int DropoffPlayerIndex { get; private set; }

    public int DropoffTick { get; private set; }

    public override void BeginProcessing(Game game)
    {
      // Cycle begin and cycle end reset the transfer state, and ProcessBeats is registered for
      // crafting with WODesc.MoveCost as its last argument.
      game.WorldObjectsMgr.AddToProcessingList(this, new ProcessingDelegate(this.ProcessEndCycle), LanleVo.Simulation.ProcessingType.EndDayCycle, 1);
      game.WorldObjectsMgr.AddToProcessingList(this, new ProcessingDelegate(this.ProcessBeginCycle), LanleVo.Simulation.ProcessingType.BeginCycle, 1);
      game.WorldObjectsMgr.AddToProcessingList(this, new ProcessingDelegate(this.ProcessBeats), LanleVo.Simulation.ProcessingType.Craft, this.WODesc.MoveCost);
    }

    public override void OnAddedToWorld(Game game)
    {
      base.OnAddedToWorld(game);
      this.AddActiveStateChangeHandler(new Action<World>(this.OnCreepChanged));
    }

    public override bool IsFrozen() => false;

    public void Unlock() => this.IsLocked = false;

    public void SetRequirement(string goodKey) => this.DesiredGood = goodKey;

    public void SetIceFortress(WOIceFortress iceFortress, MapTagManager mapTagManager)
    {
      // Stores the fortress position as an auto tag so the link survives saves; the fortress
      // object itself is looked up later by GetIceFortress.
      this._iceFortressLocTag = mapTagManager.AddAutoTaggedLoc(iceFortress.Loc);
      this.IsLocked = false;
    }

    public void SetIceFort(WOIceFort iceFort, MapTagManager mapTagManager)
    {
      this._iceFortressLocTag = mapTagManager.AddAutoTaggedLoc(iceFort.Loc);
      // Copies the fort's lock state; a locked tower refuses goods until Unlock is called.
      this.IsLocked = iceFort.IsLocked;
    }

    /// <summary>
    /// Reads only the cached fort, so it returns null until GetIceFort has resolved one.
    /// </summary>
    public string UnlocksWith() => this._iceFort == null ? null : this._iceFort.UnlocksWith();

    public bool IsBossTower(Game game) => this.GetIceFortress(game) != null;

    public WOIceFortress GetIceFortress(Game game)
    {
      // Only a found fortress is cached, so a missing or different object makes every later call
      // repeat the lookup.
      if (this._iceFortress == null)
      {
        WorldLoc locFromTag = game.MapDesc.MapTagManager.GetLocFromTag(this._iceFortressLocTag);
        if (locFromTag == null)
          return null;
        this._iceFortress = game.World.GetTerrainObject(locFromTag) as WOIceFortress;
      }
      return this._iceFortress;
    }

    public WOIceFort GetIceFort(Game game)
    {
      if (this._iceFort == null)
      {
        WorldLoc locFromTag = game.MapDesc.MapTagManager.GetLocFromTag(this._iceFortressLocTag);
        if (locFromTag == null)
          return null;
        TerrainObject terrainObject = game.World.GetTerrainObject(locFromTag);
        // Only an object whose descriptor key is wo_icefort is cached; any other object yields
        // null.
        if (terrainObject != null && terrainObject.WODesc.Key == "wo_icefort")
          this._iceFort = game.World.GetTerrainObject(locFromTag) as WOIceFort;
      }
      return this._iceFort;
    }

    private void OnCreepChanged(World world)
    {
      // Only a fortress already cached by GetIceFortress hears of the change, and it is told with
      // a null game.
      if (this._iceFortress == null)
        return;
      this._iceFortress.OnIceTotemStateChange(this, (Game) null);
    }

    public bool IsSatiated()
    {
      if (this.IsFrozen())
        return false;
      // With no requested good the tower counts as satisfied; with a request, it is satisfied only
      // while it holds a good.
      if (string.IsNullOrEmpty(this.DesiredGood))
        return true;
      return this._good != null;
    }

    public void ProcessBeats(Game game)
    {
      // Zero means no countdown is running. With MoveCost 2 after a dropoff, the first call leaves
      // 1 and returns, and the second reaches 0 and resolves the state.
      if (this.TransferBeats <= 0)
        return;
      --this.TransferBeats;
      if (this.TransferBeats != 0)
        return;
      switch (this.TransferState)
      {
        case LanleVo.Simulation.TransferState.Resetting:
          this.ClearGoods();
          this.TransferState = LanleVo.Simulation.TransferState.AcceptingInput;
          break;
        case LanleVo.Simulation.TransferState.Transferring:
          if (this._failedTransfer)
          {
            this.TransferState = LanleVo.Simulation.TransferState.Resetting;
            // A failed transfer holds the good for twice MoveCost more beats before Resetting
            // clears it. The shake length is MoveCost squared times 2 times MoveTiming over 1000,
            // so MoveCost 2 and MoveTiming 500 give 4.
            this.TransferBeats = this.WODesc.MoveCost * 2;
            this._good.ShakeGood(this.WODesc.MoveCost * this.WODesc.MoveCost * 2 * game.Config.MoveTiming / 1000f, 0.0f);
            this.TriggerDialogInfoDisplay();
            break;
          }
          this.TransferState = LanleVo.Simulation.TransferState.Transferred;
          break;
      }
    }

    private bool IsReadyForGood(Game game)
    {
      // A locked tower, or one already holding a good, refuses new goods.
      if (this.IsFrozen() || this.IsLocked || this._good != null)
        return false;
      return true;
    }

    public DropoffResult Dropoff(Game game, WOAnt ant)
    {
      if (!this.IsReadyForGood(game))
        return DropoffResult.NoDropoff;
      Good topGood = ant.GetTopGood();
      if (topGood == null || topGood.GoodDesc.Key != this.DesiredGood)
        return DropoffResult.NoDropoff;
      this._failedTransfer = false;
      // Off the score updater and server, the score updater's game is processed first and its
      // tower at this location is checked; if that copy is not satisfied, the ant keeps its good
      // and stops moving.
      if (!game.IsScoreUpdater && !game.IsServer)
      {
        ScoreUpdater scoreUpdater = Globals.GameInstance.GameProcessing.ScoreUpdater;
        if (scoreUpdater.IsProcessing)
          scoreUpdater.Process(false);
        WOIceTower terrainObject = Globals.GameInstance.GameProcessing.ScoreUpdater.Game.World.GetTerrainObject(this.Loc) as WOIceTower;
        if (terrainObject != null && !terrainObject.IsSatiated())
        {
          this._failedTransfer = true;
          return DropoffResult.StopMovement;
        }
      }
      // The ant releases the good first because SetGood requires a good with no owner.
      ant.SetGood(null, 0);
      this.SetGood(topGood, 0);
      // A linked fortress takes precedence, and the fort is notified only when no fortress
      // resolves.
      if (this.GetIceFortress(game) != null)
      {
        WOIceFortress iceFortress = this.GetIceFortress(game);
        iceFortress.OnIceTotemStateChange(this, game);
      }
      else
      {
        WOIceFort iceFort = this.GetIceFort(game);
        if (iceFort != null)
          iceFort.OnIceTotemStateChange(this, game);
      }
      // Records the delivery cycle and starts the MoveCost-beat countdown that ProcessBeats
      // resolves.
      this.DropoffTick = game.CurrCycleIncrementAcrossPhases;
      this.TransferBeats = this.WODesc.MoveCost;
      this.TransferState = LanleVo.Simulation.TransferState.Transferring;
      if (!this._failedTransfer)
      {
        this.DropoffPlayerIndex = ant.PlayerIndex;
        topGood.Deliver(game, ant, this);
        this.PlaySound();
      }
      return DropoffResult.Success;
    }

    public bool Pickup(Game game, WOAnt ant) => false;

    public int NumGoodSlots => 1;

    public void ClearGoods()
    {
      if (this._good == null)
        return;
      this._good.ClearOwner();
      this._good = null;
    }

    public Good GetGood(int slot) => slot != 0 ? null : this._good;

    public void SetGood(Good good, int slot)
    {
      // Slot 0 is the only slot. Null releases the held good, which must be owned by this tower; a
      // non-null good needs an empty slot and no current owner.
      Assert.Test(slot == 0);
      if (good == null)
      {
        Assert.Test(this._good != null);
        Assert.Test((object) this._good.Owner == this);
        this._good.ClearOwner();
        this._good = null;
      }
      else
      {
        Assert.Test(this._good == null);
        Assert.Test(good.Owner == null);
        this._good = good;
        this._good.SetOwner(this, 0, MoveType.Linear, 0.2f, 0.0f);
      }
    }

    public void ProcessBeginCycle(Game game)
    {
      this.TransferState = LanleVo.Simulation.TransferState.AcceptingInput;
      // -1 marks that no player has delivered in this cycle.
      this.DropoffPlayerIndex = -1;
      this.ClearGoods();
    }

    public void ProcessEndCycle(Game game) => this.TransferState = LanleVo.Simulation.TransferState.AcceptingInput;

    public override void SetRotation(World world, int rotation)
    {
      base.SetRotation(world, rotation);
      this.ClearGoods();
    }

    public override int GetBestRotation(Game game, WorldLoc loc, int fallbackRotation)
    {
      int bestRotation = fallbackRotation;
      if (loc == null)
        return bestRotation;
      MovementGridCell cellFromLoc = game.World.MovementGrid.GetCellFromLoc(loc.X, loc.Y);
      // Picks the direction whose neighbour connector leads in and belongs to the highest
      // ObjectID. Because the test is >=, a later direction wins a tie, and the start value of -1
      // lets any ID qualify. With no such neighbour, the fallback is returned.
      int num = -1;
      for (int fromDir = 0; fromDir < 4; ++fromDir)
      {
        MovementConnector movementConnector = game.World.MovementGrid.GetNeighbor(cellFromLoc, fromDir, 1f).MovementConnector;
        if (movementConnector != null && movementConnector.ConnectsIn && movementConnector.TerrainObject.ObjectID >= num)
        {
          bestRotation = fromDir;
          num = movementConnector.TerrainObject.ObjectID;
        }
      }
      return bestRotation;
    }

    public override void EditSave(Serializer serializer)
    {
      base.EditSave(serializer);
      // Editor data is DesiredGood then the tag, the order EditLoad reads back.
      serializer.Add(this.DesiredGood);
      serializer.Add(this._iceFortressLocTag);
    }

    public override void EditLoad(Serializer serializer)
    {
      base.EditLoad(serializer);
      this.SetRequirement(serializer.GetString());
      this._iceFortressLocTag = serializer.GetString();
      this.ClearGoods();
    }

    public override void Save(Serializer serializer)
    {
      base.Save(serializer);
      serializer.Add(this._iceFortressLocTag);
      // Null is written as an empty string, which Load turns back into null; Load must read the
      // tag, the good and the lock in this order.
      serializer.Add(this.DesiredGood ?? string.Empty);
      serializer.Add(this.IsLocked);
    }

    public override void Load(Serializer serializer, World world, MapDesc mapDesc)
    {
      base.Load(serializer, world, mapDesc);
      if (serializer.SaveVersion >= SaveVersion.IceTotemFirstSave)
      {
        // Saves from before location tags hold raw x and y floats, which become a new auto tag
        // here.
        if (serializer.SaveVersion >= SaveVersion.UseLocationTagForIceTowers)
        {
          this._iceFortressLocTag = serializer.GetString();
        }
        else
        {
          float x = serializer.GetFloat();
          float y = serializer.GetFloat();
          this._iceFortressLocTag = mapDesc.MapTagManager.AddAutoTaggedLoc(new WorldLoc(x, y));
        }
        this.DesiredGood = serializer.GetString();
        if (string.IsNullOrEmpty(this.DesiredGood))
          this.DesiredGood = null;
      }
      // The && skips reading the flag from older saves, which lack it, so those towers load
      // unlocked.
      this.IsLocked = serializer.SaveVersion >= SaveVersion.AddedIceFortLocking && serializer.GetBoolean();
    }

    public override bool DoGUI(GUIDataHelper guiDataHelper, MapDesc mapDesc)
    {
      bool flag1 = base.DoGUI(guiDataHelper, mapDesc);
      // Typed text is kept in a per-object buffer so a half-typed key survives between GUI frames
      // without changing DesiredGood.
      GUIDataHelper.GUIStringData stringData = guiDataHelper.GetStringData("RequestedGoodTracking");
      if (stringData.String == null)
        stringData.String = this.DesiredGood;
      GUILayout.BeginHorizontal(new GUILayoutOption[0]);
      GUILayout.Label("Required Good:", new GUILayoutOption[1]
      {
        GUILayout.ExpandWidth(false)
      });
      string str = GUILayout.TextField(stringData.String ?? string.Empty, new GUILayoutOption[0]);
      if (stringData.String != str)
      {
        stringData.String = str;
        GoodDescPackage goodDescPackage = Globals.GameInstance.Game.Config.GoodDescMgr.LookupGoodsDescPackage(stringData.String);
        // Only a key that names a goods package is committed; clearing the buffer makes the next
        // frame show DesiredGood again.
        if (goodDescPackage != null)
        {
          this.SetRequirement(stringData.String);
          stringData.String = null;
          flag1 = true;
        }
      }
      GUILayout.EndHorizontal();
      GUILayout.BeginVertical("box", new GUILayoutOption[0]);
      GUILayout.Label("Fort(ress) Loc");
      // A change to the fortress location selection is also reported to the caller.
      if (mapDesc.MapTagManager.DoSelectionGUI(guiDataHelper, this.ObjectID.ToString(), ref this._iceFortressLocTag))
        flag1 = true;
      GUILayout.EndVertical();
      return flag1;
    }
  }
}
