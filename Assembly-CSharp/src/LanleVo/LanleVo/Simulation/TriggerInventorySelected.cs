using PlayerIOClient;
using UnityEngine;

namespace LanleVo.Simulation
{
    /// <summary>
    /// Describes a trigger that fires when an inventory item is selected.
    /// </summary>
    public class TriggerInventorySelected : Trigger
    {
        string _inventoryKey;

        /// <summary>
        /// Restore a previously saved unit for a trigger.
        /// </summary>
        public TriggerInventorySelected(Serializer serializer)
            : base(serializer)
        {
            _inventoryKey = serializer.GetString();
        }

        /// <summary>
        /// Restore a previously saved unit for a trigger.
        /// </summary>
        public TriggerInventorySelected(DatabaseObject obj)
            : base(obj)
        {
            _inventoryKey = obj.Contains("InventoryKey") ? obj.GetString("InventoryKey") : string.Empty;
        }

        /// <summary>
        /// Return the trigger type for this instance.
        /// </summary>
        public override TriggerType TriggerType
        {
            get { return TriggerType.InventorySelected; }
        }

        /// <summary>
        /// Save this trigger.
        /// </summary>
        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
            serializer.Add(_inventoryKey ?? string.Empty);
        }

        /// <summary>
        /// Save this object to the database.
        /// </summary>
        public override void SaveToDB(DatabaseObject obj)
        {
            base.SaveToDB(obj);
            obj.Set("InventoryKey", _inventoryKey ?? string.Empty);
        }

        /// <summary>
        /// Process the current trigger.
        /// </summary>
        public override void Process(Game game, TriggerEventMgr tutorialMgr)
        {

        }

        /// <summary>
        /// Do GUI for this trigger.
        /// </summary>
        public override bool DoGUI(GUIDataHelper dataHelper)
        {
            bool isChange = false;
            GUILayout.BeginVertical("box");
            _inventoryKey = HelperFunctions.TextEditField("InventoryKey: ", _inventoryKey, ref isChange);
            GUILayout.EndVertical();
            return isChange;
        }
    }
}
