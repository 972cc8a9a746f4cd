/*
 * The base for simulation objects: identity, owning player, rotation, lifecycle state, dialog info
 * and an optional Unity GameObject. Init caches the object manager, sets the fields, applies the
 * metadata rotation, and starts processing only for an ObjectID of zero or more; FixupObject can
 * assign the ID later and start processing then. Changes to Rotation and WorldObjectState raise
 * OnRenderStateChanged with the ObjectID. Save and Load must keep one field order: ID, player
 * index, cycle created, tutorial flag, then the dialog flag and data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    public class WorldObject
    {
        private int _playerIndex;
        private WorldObjectState _worldObjectState;
        private bool _useDialogInfo;
        private int _rotation;

        public DateTime CreateTime;
        public GameObject GameObject { get; private set; }

        // This could return null...
        public WODesc WODesc
        {
            // The descriptor is looked up for the current PlayerIndex, which subclasses may
            // override.
            get { return WODescPackage != null ? WODescPackage.GetWODesc(PlayerIndex) : null; }
        }

        public bool IsGhost { get; private set; }
        public bool IsTutorialObject { get; private set; }
        public int ObjectID { get; private set; }
        public int CycleCreated { get; private set; }

        private WorldObjectsMgr _worldObjMgr;

        #region Saved state
        // Basic accessors as of world object save version 0:
        public virtual WorldLoc Loc { get; protected set; } 

        public int Rotation
        {
            get { return _rotation; }
            private set
            {
                _rotation = value;
                if (OnRenderStateChanged != null)
                {
                    // The setter notifies on its own, so callers that notify again (Init,
                    // SetRotation) raise the event twice.
                    OnRenderStateChanged(ObjectID);
                }
            }
        }


        /// <summary>
        /// Being virtual, this can be overridden, while ActualUnmodifiedPlayerIndex always returns
        /// the stored field.
        /// </summary>
        public virtual int PlayerIndex
        {
            get { return _playerIndex; }
            private set { _playerIndex = value; }
        }

        public WODescPackage WODescPackage { get; private set; }

        public void ChangePlayerIndex(int playerIndex)
        {
            _playerIndex = playerIndex;
        }

        public int ActualUnmodifiedPlayerIndex
        {
            get { return _playerIndex; }
        }

        public virtual WorldLoc GetSlotOffset(int slot)
        {
            return new WorldLoc(0, 0);
        }

        public WorldObjectState WorldObjectState
        {
            get
            {
                return _worldObjectState;
            }
            set
            {
                // Listeners hear only real changes, but DeadAndDone flags the manager even when
                // the state was already DeadAndDone.
                if (_worldObjectState != value)
                {
                    _worldObjectState = value;
                    if (OnRenderStateChanged != null)
                    {
                        OnRenderStateChanged(ObjectID);
                    }
                    TickModifierState();
                }

                if (value == WorldObjectState.DeadAndDone)
                {
                    // This needs _worldObjMgr, which only Init sets.
                    _worldObjMgr.HasDeadObj = true;
                }
            }
        }

        protected event Action<int> OnRenderStateChanged;
        public void AddRenderStateChangeHandler(Action<int> handler)
        {
            OnRenderStateChanged += handler;
        }
        public void RemoveRenderStateChangeHandler(Action<int> handler)
        {
            OnRenderStateChanged -= handler;
        }

        protected void TickModifierState()
        {
            if (WODesc != null && WODesc.Modifiers != null)
            {
                // The counter moves only for objects whose descriptor has modifiers.
                _worldObjMgr.GlobalModifierState++;
            }
        }

        public bool UseDialogInfo
        {
            get { return _useDialogInfo; }
            set
            {
                if (value != _useDialogInfo)
                {
                    // DialogInfo is created when the flag is turned on; turning it off keeps the
                    // existing instance.
                    if (value && DialogInfo == null)
                    {
                        DialogInfo = new DialogInfo();
                    }

                    _useDialogInfo = value;
                    if (OnDialogInfoEvent != null)
                    {
                        OnDialogInfoEvent(UseDialogInfo, DialogInfo, DialogEventType.Changed);
                    }
                }
            }
        }

        public event OnDialogInfoEvent OnDialogInfoEvent;

        public DialogInfo DialogInfo { get; protected set; }

        public void TriggerDialogInfoDisplay()
        {
            if (UseDialogInfo && DialogInfo != null && OnDialogInfoEvent != null)
            {
                OnDialogInfoEvent(UseDialogInfo, DialogInfo, DialogEventType.Triggered);
            }
        }

        public void TriggerDialogInfoChanged()
        {
            if (DialogInfo != null && OnDialogInfoEvent != null)
            {
                OnDialogInfoEvent(UseDialogInfo, DialogInfo, DialogEventType.Changed);
            }
        }

        public void SetTempDialog(List<string> messages, DialogInfoType type)
        {
            UseDialogInfo = true;
            // This relies on the setter above having created DialogInfo; if the flag flipped,
            // listeners get a second Changed event here.
            DialogInfo.SetTempDialog(messages, type);

            if (OnDialogInfoEvent != null)
            {
                OnDialogInfoEvent(UseDialogInfo, DialogInfo, DialogEventType.Changed);
            }
        }

        public void ClearTempDialog()
        {
            // Does nothing while dialog info is disabled.
            if (!UseDialogInfo)
            {
                return;
            }

            DialogInfo.ClearTempDialog();

            if (OnDialogInfoEvent != null)
            {
                OnDialogInfoEvent(UseDialogInfo, DialogInfo, DialogEventType.Changed);
            }
        }

        #endregion

        public WorldObject ()
        {
            // Objects start with player index -1 until Init or Load sets one.
            PlayerIndex = -1;
        }

        public void SetGameObject (GameObject go)
        {
            // A GameObject can be attached only once, until ClearGameObject detaches it.
            Assert.Test( GameObject == null );
            GameObject = go;
        }

        public void ClearGameObject ()
        {
            Assert.Test( GameObject != null );
            GameObject = null;
        }

        public virtual void SetLoc(World world, WorldLoc value)
        {
            // Subclasses that are placed in the world must override this; the base only asserts.
            Assert.Test(false, "No implementation here");
        }

        public virtual WorldObjectMetadata GetMetadata()
        {
            return new WorldObjectMetadata
            {
                Rotation = Rotation,
            };
        }

        public void OverridePlayerIndex(int playerIndex)
        {
            PlayerIndex = playerIndex;
        }

        public void ClearAsTutorialObject()
        {
            IsTutorialObject = false;
        }

        #region State stuff
        public virtual void Init(World world, WODescPackage woDescPackage, WorldObjectMetadata metadata, int playerIndex, int objectID, bool isGhost, bool isTutorialObject)
        {
            CreateTime = DateTime.UtcNow;

            // The WorldObjectState setter and TickModifierState use this cached manager.
            _worldObjMgr = world.Game.WorldObjectsMgr;
            
            IsGhost = isGhost;
            IsTutorialObject = isTutorialObject;
            PlayerIndex = playerIndex;
            ObjectID = objectID;
            WODescPackage = woDescPackage;

            if (metadata != null)
            {
                Rotation = metadata.Rotation;

                if (OnRenderStateChanged != null)
                {
                    OnRenderStateChanged(ObjectID);
                }
            }

            // Negative IDs, such as the WorldObjectID constants, do not start processing here;
            // FixupObject can start it later.
            if (ObjectID >= 0)
            {
                BeginProcessing(world.Game);
            }
        }

        public virtual void BeginProcessing(Game game)
        {
        }
        #endregion

        public void PlaySound()
        {
            if (GameObject == null)
            {
                return;
            }

            // BroadcastMessage reaches the GameObject and its children, and no receiver is needed.
            GameObject.BroadcastMessage("PlaySound", SendMessageOptions.DontRequireReceiver);
        }

        public virtual void SetRotation(World world, int rotation)
        {
            Rotation = rotation;

            if (OnRenderStateChanged != null)
            {
                OnRenderStateChanged(ObjectID);
            }
        }

        public void FixupObject(Game game, int objectID, int cycleCreated, bool doInitialProcessing)
        {
            ObjectID = objectID;
            CycleCreated = cycleCreated;
            if (doInitialProcessing && ObjectID >= 0)
            {
                BeginProcessing(game);
            }
        }

        public virtual void PostLoad(Config config, World world)
        {
        }

        public virtual void Destroy(Game game)
        {
        }

        public virtual void Die(Game game)
        {
            WorldObjectState = WorldObjectState.DeadAndDone;
        }

        public virtual void Save(Serializer serializer)
        {
            // This order must match Load exactly.
            serializer.Add(ObjectID);
            serializer.Add(_playerIndex);
            serializer.Add(CycleCreated);
            serializer.Add(IsTutorialObject);

            serializer.Add(UseDialogInfo);
            if ( UseDialogInfo )
            {
                Assert.Test( DialogInfo != null, "DialogInfo != null" );
                DialogInfo.Save( serializer );
            }
        }

        public virtual void Load(Serializer serializer, World world, MapDesc mapDesc)
        {
            ObjectID = serializer.GetInt();
            PlayerIndex = serializer.GetInt();
            CycleCreated = serializer.GetInt();

            if (serializer.SaveVersion < SaveVersion.ReduceWorldObjSize)
            {
                // Older saves held an extra boolean here, which is read and discarded to keep
                // alignment.
                serializer.GetBoolean();
            }

            IsTutorialObject = serializer.GetBoolean();
            
            if ( serializer.SaveVersion >= SaveVersion.DialogInfoMovedToWorldObject )
            {
                // The setter may notify listeners before the loaded DialogInfo below replaces the
                // one it created.
                UseDialogInfo = serializer.GetBoolean();
                if (!UseDialogInfo)
                {
                    DialogInfo = null;
                }
                else
                {
                    DialogInfo = new DialogInfo();
                    DialogInfo.Load(serializer);
                }
            }
        }

        public virtual void HandleConfigReload(World world, Config config)
        {
            // The current descriptor's Key is used to fetch the package from the new config, so
            // WODesc must be non-null here.
            WODescPackage = config.WODescMgr.GetWODescPackage(WODesc.Key);
        }
    }

    /// <summary>
    /// Pairs an object with a processing delegate, its ProcessingType and its ProcessingMod.
    /// </summary>
    public class ProcessingDelegateEntry
    {
        public WorldObject WorldObject { get; set; }
        public ProcessingDelegate ProcessingDelegate { get; set; }
        public ProcessingType ProcessingType { get; set; }
        public int ProcessingMod { get; set; }
    }
} // namespace LanleVo
