/*
 * A single-slot station that moves one good from an input side to an output side through a state
 * cycle. Dropoff accepts only in AcceptingInput, from the cell at rotated offset (1,0), and sets
 * Transferring for MoveCost beats. ProcessBeats then sets Transferred. Pickup accepts only in
 * Transferred, from a cell chosen by WODesc.TurnAmount, and sets Resetting; when those beats end,
 * the state returns to AcceptingInput. Changing rotation, and the start and end of each day cycle,
 * drop any held good and return to AcceptingInput.
 */
namespace LanleVo.Simulation
{
    public class WOTransferStation : TerrainObject, GoodContainer, Carrier, GoodDropoff, GoodPickup
    {
        #region Saved state
        public int TransferBeats { get; private set; }

        public TransferState TransferState { get; private set; }

        private Good _good;
        #endregion

        public WOTransferStation()
        {
            TransferState = TransferState.AcceptingInput;
        }

        public int DropoffPriority
        {
            get { return 3; }
        }

        public override void BeginProcessing(Game game)
        {
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessEndCycle, ProcessingType.EndDayCycle, 1);
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessBeginCycle, ProcessingType.BeginCycle, 1);
            game.WorldObjectsMgr.AddToProcessingList(this, ProcessBeats, ProcessingType.Craft, WODesc.MoveCost);
        }

        public int NumGoodSlots
        {
            get { return 1; }
        }

        public void ClearGoods ()
        {
            if (_good != null)
            {
                _good.ClearOwner();
                _good = null;
            }
        }

        public Good GetGood(int slot)
        {
            return (slot == 0) ? _good : null;
        }

        public void SetGood(Good good, int slot)
        {
            Assert.Test( slot == 0 );
            if (good == null)
            {
                Assert.Test(_good != null);
                Assert.Test(_good.Owner == this);
                _good.ClearOwner();
                _good = null;
            }
            else
            {
                Assert.Test(_good == null);
                Assert.Test(good.Owner == null);
                _good = good;
                _good.SetOwner(this, 0, MoveType.Linear, 0.2f, 0f );
            }
        }

        public override void SetRotation(World world, int rotation)
        {
            base.SetRotation(world, rotation);

            // The accept and deliver cells depend on rotation, so a held good is dropped and the
            // cycle restarts.
            ClearGood();
        }

        public override int GetBestRotation(Game game, WorldLoc loc, int fallbackRotation)
        {
            int rotation = fallbackRotation;
            // A null location keeps the fallback rotation.
            if ( loc != null )
            {
                var cell = game.World.MovementGrid.GetCellFromLoc(loc.X, loc.Y);
                int bestConnectionID = -1;
                // The result is the index of the neighbour whose connector ConnectsIn with the
                // highest ObjectID, and ties go to the later direction because of >=; e.g. IDs 7
                // at direction 0 and 5 at direction 2 give rotation 0.
                for ( int i = 0; i < 4; ++i )
                {
                    var connector = game.World.MovementGrid.GetNeighbor(cell, i, 1f).MovementConnector;
                    if ( connector != null && connector.ConnectsIn )
                    {
                        if ( connector.TerrainObject.ObjectID >= bestConnectionID )
                        {
                            rotation = i;
                            bestConnectionID = connector.TerrainObject.ObjectID;
                        }
                    }
                }
            }
            return rotation;
        }

        public void ProcessBeats(Game game)
        {
            if (TransferBeats > 0)
            {
                --TransferBeats;
                if (TransferBeats == 0)
                {
                    // Transferred and AcceptingInput have no case: Transferred waits for Pickup,
                    // and AcceptingInput waits for Dropoff.
                    switch (TransferState)
                    {
                        case TransferState.Resetting:
                            TransferState = TransferState.AcceptingInput;
                            break;
                        case TransferState.Transferring:
                            TransferState = TransferState.Transferred;
                            break;
                    }
                }
            }
        }

        #region Interface GoodDropoff

        public DropoffResult Dropoff (Game game, WOAnt ant)
        {
            if (IsFrozen()) return DropoffResult.NoDropoff;

            if (TransferState != TransferState.AcceptingInput) return DropoffResult.NoDropoff;

            Assert.Test(ant.GetTopGood() != null);

            // One good at a time; a second drop is refused.
            if (_good != null) return DropoffResult.NoDropoff;
            
            // Make sure we're facing the right direction:
            WorldLoc acceptDirection = RotateOffset( new WorldLoc( 1, 0 ) );
            // The input cell is the station's location plus (1,0) rotated by the current rotation,
            // normalized with the world's dimensions before it is compared with the ant's
            // connector location.
            WorldLoc curConnector = new WorldLoc( Loc.X + acceptDirection.X, Loc.Y + acceptDirection.Y );
            curConnector.Normalize(game.World.XSize, game.World.YSize);
            if ( !ant.CurrConnector.Loc.Equals( curConnector ) )
            {
                return DropoffResult.NoDropoff;
            }

            var good = ant.GetTopGood();
            ant.SetGood(null);
            SetGood(good, 0);

            TransferBeats = WODesc.MoveCost;
            TransferState = TransferState.Transferring;

            PlaySound();

            return DropoffResult.Success;
        }
        #endregion

        #region Interface GoodPickup

        public bool Pickup (Game game, WOAnt ant)
        {
            if (IsFrozen()) return false;

            if (TransferState != TransferState.Transferred) return false;

            // Make sure we're facing the right direction (to give you some idea where the transfer is coming from):
            if ( _good == null ) return false;
            WorldLoc deliverDirection;
            // TurnAmount 1 delivers at rotated (0,-1), 2 at (-1,0) and 3 at (0,1); any other value
            // uses (1,0), the same side as the input.
            switch( WODesc.TurnAmount )
            {
                case 1: deliverDirection = RotateOffset( new WorldLoc( 0, -1 ) ); break;
                case 2: deliverDirection = RotateOffset( new WorldLoc( -1, 0 ) ); break;
                case 3: deliverDirection = RotateOffset( new WorldLoc( 0, 1 ) ); break;
                default: deliverDirection = RotateOffset( new WorldLoc( 1, 0 ) ); break;
            }
            WorldLoc curConnector = new WorldLoc( Loc.X + deliverDirection.X, Loc.Y + deliverDirection.Y );
            curConnector.Normalize(game.World.XSize, game.World.YSize);
            if ( !ant.CurrConnector.Loc.Equals(curConnector) )
            {
                return false;
            }

            // The good is taken before SetGood(null) empties the slot.
            var pickupGood = _good;
            
            // Grab the good
            SetGood(null, 0);
            ant.SetGood(pickupGood);

            TransferBeats = WODesc.MoveCost;
            TransferState = TransferState.Resetting;

            PlaySound();

            return true;
        }
        #endregion

        private void ClearGood ()
        {
            if (_good != null)
            {
                // SetGood(null) asserts that this station owns the good.
                SetGood(null, 0);
            }
            TransferBeats = 0;
            TransferState = TransferState.AcceptingInput;
        }

        public void ProcessBeginCycle(Game game)
        {
            // The state is reset here and again inside ClearGood.
            TransferState = TransferState.AcceptingInput;
            ClearGood ();
        }

        public void ProcessEndCycle(Game game)
        {
            TransferState = TransferState.AcceptingInput;
            ClearGood ();
        }
    }
}
