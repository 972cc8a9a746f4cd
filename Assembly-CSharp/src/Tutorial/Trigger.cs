/*
 * Abstract base for tutorial conditions. Subclasses supply the trigger type, Process and the
 * editor GUI, and override Save and SaveToDB to store their own data. Begin resets
 * HasBeenSatisified to false.
 */
using System;
using PlayerIOClient;

namespace LanleVo.Simulation
{
    public abstract class Trigger
    {
        public abstract TriggerType TriggerType { get; }
        public abstract void Process(Game game, TriggerEventMgr tutorialMgr);
        public abstract bool DoGUI(GUIDataHelper dataHelper);

        public Trigger(Serializer serializer)
        {

        }

        public Trigger(DatabaseObject obj)
        {

        }

        public bool HasBeenSatisified { get; protected set; }

        public virtual void Save(Serializer serializer)
        {
            
        }

        public virtual void SaveToDB(DatabaseObject obj)
        {
            
        }

        public virtual void Begin(Game game, TriggerEventMgr tutorialMgr)
        {
            HasBeenSatisified = false;
        }

        public virtual void End(Game game, TriggerEventMgr tutorialMgr)
        {

        }

        /// <summary>
        /// Both Create overloads parse the type name, so an unknown name throws, and then return
        /// null for any valid name.
        /// </summary>
        public static Trigger Create(string typeAsString, Serializer serializer)
        {
            Enum.Parse(typeof(TriggerType), typeAsString);
            return null;
        }

        public static Trigger Create(string typeAsString, DatabaseObject obj)
        {
            Enum.Parse(typeof(TriggerType), typeAsString);
            return null;
        }
    }
}
