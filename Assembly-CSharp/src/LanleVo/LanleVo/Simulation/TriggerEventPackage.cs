using JetBrains.Annotations;
using PlayerIOClient;
using UnityEngine;

namespace LanleVo.Simulation
{
    /// <summary>
    /// Describes a package of triggers that respond to specific causes and conditions.
    /// </summary>
    public class TriggerEventPackage
    {
        /// <summary>
        /// Constructor creating a new trigger event package.
        /// </summary>
        public TriggerEventPackage()
        {
            Key = "Untitled";
            BeginTriggerCluster = new TriggerCluster();
            EndTriggerCluster = new TriggerCluster();
            TriggerEventCluster = new TriggerEventCluster();
        }

        /// <summary>
        /// Restore a previously saved trigger event package.
        /// </summary>
        public TriggerEventPackage(Serializer serializer)
        {
            // do this before loading the cluster
            if (serializer.SaveVersion >= SaveVersion.MoreTriggerEventData)
                Key = serializer.GetString();
            BeginTriggerCluster = new TriggerCluster(serializer);
            EndTriggerCluster = new TriggerCluster(serializer);
            TriggerEventCluster = new TriggerEventCluster(serializer);
        }

        /// <summary>
        /// Restore a previously saved trigger event package.
        /// </summary>
        public TriggerEventPackage(DatabaseObject obj)
        {
            Key = obj.Contains("Key") ? obj.GetString("Key") : string.Empty;
            BeginTriggerCluster = new TriggerCluster(obj.GetObject("BeginTriggerCluster"));
            EndTriggerCluster = new TriggerCluster(obj.GetObject("EndTriggerCluster"));
            TriggerEventCluster = new TriggerEventCluster(obj.GetObject("TriggerEventCluster"));
        }

        /// <summary>
        /// Unique id for this package.
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// The trigger cluster that activates when the package begins execution.
        /// </summary>
        public TriggerCluster BeginTriggerCluster { get; private set; }

        /// <summary>
        /// The trigger cluster that activates when the package finishes execution.
        /// </summary>
        public TriggerCluster EndTriggerCluster { get; private set; }

        /// <summary>
        /// The trigger event cluster that specifies what events should occur.
        /// </summary>
        public TriggerEventCluster TriggerEventCluster { get; private set; }

        /// <summary>
        /// Save this trigger event package.
        /// </summary>
        public virtual void Save(Serializer serializer)
        {
            serializer.Add(Key ?? string.Empty);
            BeginTriggerCluster.Save(serializer);
            EndTriggerCluster.Save(serializer);
            TriggerEventCluster.Save(serializer);
        }

        /// <summary>
        /// Save this object to the database.
        /// </summary>
        public virtual void SaveToDB(DatabaseObject obj)
        {
            obj.Set("Key", Key ?? string.Empty);

            var dbBeginTriggerCluster = new DatabaseObject();
            BeginTriggerCluster.SaveToDB(dbBeginTriggerCluster);
            obj.Set("BeginTriggerCluster", dbBeginTriggerCluster);

            var dbEndTriggerCluster = new DatabaseObject();
            EndTriggerCluster.SaveToDB(dbEndTriggerCluster);
            obj.Set("EndTriggerCluster", dbEndTriggerCluster);

            var dbTriggerUnitCluster = new DatabaseObject();
            TriggerEventCluster.SaveToDB(dbTriggerUnitCluster);
            obj.Set("TriggerEventCluster", dbTriggerUnitCluster);
        }

        /// <summary>
        /// Do the GUI specific to this object.
        /// </summary>
        public bool DoGUI(GUIDataHelper dataHelper)
        {
            bool isChanged = false;
            GUILayout.BeginVertical();
            Key = HelperFunctions.TextEditField("Name: ", Key, ref isChanged);
            GUIDataHelper.GUIScrollData scrollData = dataHelper.GetScrollData("TriggerEventPackage_" + Key);
            scrollData.ScrollVector = GUILayout.BeginScrollView(scrollData.ScrollVector);
            if (TriggerEventCluster.DoGUI(dataHelper))
                isChanged = true;

            if (BeginTriggerCluster.DoGUI("Begin Triggers", dataHelper))
                isChanged = true;

            if (EndTriggerCluster.DoGUI("End Triggers", dataHelper))
                isChanged = true;

            GUILayout.EndScrollView();
            GUILayout.EndVertical();
            return isChanged;
        }
    }
}
