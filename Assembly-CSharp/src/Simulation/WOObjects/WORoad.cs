/*
 * Tracks which sides of a road tile have been trampled into paths, using a bit mask: bits 0-3 are
 * directions and bit 4 (DEAD_END_INDEX) is set by the turn rule in SetTrampled. SetTrampled
 * changes one direction bit and then recomputes bit 4. If anything changed, it clears the movement
 * connector's ant connection cache and raises OnTrampledChanged. The connector is created in Init,
 * so Init must run before SetTrampled or OnActiveStateChanged.
 */
using UnityEngine;

namespace LanleVo.Simulation
{
    public class WORoad : TerrainObject
    {
        private int _trampleMaskVisible;    // Bit mask, values must be 2^x
        private MovementConnector          _movementConnector;
        private bool                       _deadEnd;
        #region Saved state
        
        public int SavedTrampleMaskVisible
        {
            get;
            private set;
        }

        public int TrampleMaskVisible
        {
            // The dead-end flag adds 32 (bit 5) when the mask is read; it is never stored in
            // _trampleMaskVisible.
            get { return (_deadEnd ? 32 : 0) + _trampleMaskVisible; }
        }
        #endregion

        public bool IsPaved
        {
            // The dead-end flag does not count here, only the stored mask bits.
            get { return _trampleMaskVisible != 0 ? true : false; }
        }

        private event OnTrampledChanged OnTrampledChanged;
        public void AddOnTrampledChangedHandler(OnTrampledChanged onTrampledChanged)
        {
            OnTrampledChanged += onTrampledChanged;
        }
        public void RemoveOnTrampledChangedHandler(OnTrampledChanged onTrampledChanged)
        {
            OnTrampledChanged -= onTrampledChanged;
        }
        public void TriggerOnTrampledChangedHandler()
        {
            if (OnTrampledChanged != null)
            {
                OnTrampledChanged();
            }
        }

        protected override void OnActiveStateChanged(World world)
        {
            base.OnActiveStateChanged(world);
            // The connector is created in Init, so activation before Init would dereference null.
            _movementConnector.UpdateSurroundingRoads(world.MovementGrid);
        }

        public override MovementConnector MovementConnect
        {
            get { return _movementConnector; }
        }

        public override void Init(World world, WODescPackage woDescPackage, WorldObjectMetadata metadata, int playerIndex, int objectID, bool isGhost, bool isTutorialObject)
        {
            base.Init(world, woDescPackage, metadata, playerIndex, objectID, isGhost, isTutorialObject);

            // SetTrampled and OnActiveStateChanged both call into this connector.
            _movementConnector = new MovementConnectorRoad(this, WODesc.CanPath, WODesc.MoveCost);
        }

        public override void Save(Serializer serializer)
        {
            // Only base state is written; the trample mask is not part of the save.
            base.Save(serializer);
        }

        public override void Load(Serializer serializer, World world, MapDesc mapDesc)
        {
            base.Load(serializer, world, mapDesc);

            // Removed in save version 209
            if (serializer.SaveVersion < SaveVersion.ReduceGameBinary)
            {
                // Older saves put the mask right after the base data, so it must be read here to
                // restore it and keep the stream aligned.
                _trampleMaskVisible = serializer.GetInt();
            }
        }

        public void SetDeadEnd(bool deadEnd)
        {
            _deadEnd = deadEnd;
        }

        public void SetTrampled(int dir, bool onoff)
        {
            const int DEAD_END_INDEX = 4;

            bool roadPaved = false;

            if (onoff)
            {
                if ((_trampleMaskVisible & (1 << dir)) == 0)
                {
                    _trampleMaskVisible |= (1 << dir);
                    roadPaved = true;
                }
            }
            else
            {
                if ((_trampleMaskVisible & (1 << dir)) != 0)
                {
                    _trampleMaskVisible &= ~(1 << dir);
                    roadPaved = true;
                }
            }

            // If we are now paved, re-enable straight path
            if ((_trampleMaskVisible & (1 << DEAD_END_INDEX)) != 0)
            {
                _trampleMaskVisible &= ~(1 << DEAD_END_INDEX);
                roadPaved = true;
            }

            // Now do turns:
            //
            // If we're getting two adjacent paths in a row, mark the path between these two paths
            // as the turn.
            // Note: When we have 3 paths in a row such that we now have a turn and straight path,
            // we only mark the straight path, and not the turn.

            for (int i = 0; i < 4; i++)
            {
                // This matches only when exactly three direction bits are set and bit 4 is clear,
                // with i the missing side; e.g. mask 13 (0b1101) matches at i=1, since 13 + 2 =
                // 15, giving dirCCW = 2.
                if (_trampleMaskVisible + (1 << i) == (1 + 2 + 4 + 8))
                {
                    int dirCCW = (i + 1) % 4;
                    int diff;
                    // The turn bit is set only if the first connector found from the missing side
                    // reports dirCCW as its diff, for this road's player.
                    _movementConnector.GetFirstConnector(i, out diff, PlayerIndex);
                    if ((diff == dirCCW) && ((_trampleMaskVisible & (1 << DEAD_END_INDEX)) == 0))
                    {
                        _trampleMaskVisible |= (1 << DEAD_END_INDEX);
                        roadPaved = true;
                    }
                    // At most one missing side can make the sum 15, so the loop stops at the first
                    // match.
                    break;
                }
            }

            if (roadPaved)
            {
                // The cache is cleared so ants re-query connections against the new mask.
                _movementConnector.ClearAntConnectionCache();
                TriggerOnTrampledChangedHandler();
            }
        }

        public void SaveState()
        {
            // A zero mask never overwrites the snapshot, and the handler fires only when the
            // snapshot actually changes.
            if (_trampleMaskVisible != 0 && SavedTrampleMaskVisible != _trampleMaskVisible)
            {
                SavedTrampleMaskVisible = _trampleMaskVisible;
                TriggerOnTrampledChangedHandler();
            }
        }
    }
}
