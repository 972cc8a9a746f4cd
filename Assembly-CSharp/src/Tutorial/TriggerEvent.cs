/*
 * Abstract base for tutorial events, with three factories that turn a TriggerEventType name into a
 * concrete event. CreateNew serves the editor, one overload reads a serializer stream and one
 * reads a database object. Only ShowDialog has a case: any other parsed type throws
 * ArgumentOutOfRangeException, and a name that is not in the enum makes Enum.Parse throw. End runs
 * the stored cleanup actions, so an override of End must call the base to keep that behaviour.
 */
using System;
using System.Collections.Generic;
using PlayerIOClient;

namespace LanleVo.Simulation
{
    public abstract class TriggerEvent
    {
        public abstract TriggerEventType TriggerEventType { get; }
        public abstract bool DoGUI(GUIDataHelper dataHelper);
        public TriggerEventStage TriggerEventStage { get; private set; }
        /// <summary>
        /// Callbacks that DoCleanup runs during End.
        /// </summary>
        readonly List<Action> _cleanupActions = new List<Action>(); 

        public TriggerEvent()
        {
            
        }

        public TriggerEvent(Serializer serializer)
        {

        }

        public TriggerEvent(DatabaseObject obj)
        {

        }

        public virtual void Save(Serializer serializer)
        {
            
        }

        public virtual void SaveToDB(DatabaseObject obj)
        {
            
        }

        public void ProcessTriggers(Game game, TriggerEventMgr triggerEventMgr)
        {
            switch (TriggerEventStage)
            {
                case TriggerEventStage.Processing:
                    break;
            }
        }

        public virtual void Begin(Game game, TriggerEventMgr triggerEventMgr)
        {
        }

        public virtual void End(Game game, TriggerEventMgr triggerEventMgr)
        {
            DoCleanup();
        }

        public virtual void Process(Game game, TriggerEventMgr triggerEventMgr)
        {
            
        }

        /// <summary>
        /// Runs the callbacks in stored order and then empties the list, so a second End runs none.
        /// </summary>
        private void DoCleanup()
        {
            foreach (var action in _cleanupActions)
            {
                action();
            }
            _cleanupActions.Clear();
        }

        public static TriggerEvent CreateNew(string typeAsString)
        {
            var type = (TriggerEventType)Enum.Parse(typeof(TriggerEventType), typeAsString);
            switch (type)
            {
                case TriggerEventType.ShowDialog:
                    return new TriggerEventShowDialog();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static TriggerEvent Create(string typeAsString, Serializer serializer)
        {
            var type = (TriggerEventType)Enum.Parse(typeof (TriggerEventType), typeAsString);
            switch (type)
            {
                case TriggerEventType.ShowDialog:
                    return new TriggerEventShowDialog(serializer);
                default: 
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static TriggerEvent Create(string typeAsString, DatabaseObject obj)
        {
            var type = (TriggerEventType)Enum.Parse(typeof(TriggerEventType), typeAsString);
            switch (type)
            {
                case TriggerEventType.ShowDialog:
                    return new TriggerEventShowDialog(obj);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
