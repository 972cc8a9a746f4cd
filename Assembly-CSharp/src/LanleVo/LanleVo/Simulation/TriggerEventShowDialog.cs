using PlayerIOClient;
using UnityEngine;

namespace LanleVo.Simulation
{
    /// <summary>
    /// Describes a trigger event that shows a dialog box.
    /// </summary>
    public class TriggerEventShowDialog : TriggerEvent
    {
        /// <summary>
        /// Constructor for a show dialog box.
        /// </summary>
        public TriggerEventShowDialog()
        {
        }

        /// <summary>
        /// Restore a previously saved trigger event.
        /// </summary>
        public TriggerEventShowDialog(Serializer serializer)
            : base(serializer)
        {
        }

        /// <summary>
        /// Restore a previously saved trigger event.
        /// </summary>
        public TriggerEventShowDialog(DatabaseObject obj)
            : base(obj)
        {
        }

        // location that object is at
        public string LocationTag { get; private set; }
        // should we pan the camera to the tutorial location
        public bool PanCamera { get; private set; }
        // larger text to show
        public string LargeText { get; private set; }
        // smaller text to show
        public string SmallText { get; private set; }
        // what to tell the player to click
        public string ClickText { get; private set; }

        /// <summary>
        /// Return the trigger event type for this instance.
        /// </summary>
        public override TriggerEventType TriggerEventType
        {
            get { return TriggerEventType.ShowDialog; }
        }

        /// <summary>
        /// Save this trigger event.
        /// </summary>
        public override void Save(Serializer serializer)
        {
            base.Save(serializer);
        }

        /// <summary>
        /// Save this object to the database.
        /// </summary>
        public override void SaveToDB(DatabaseObject obj)
        {
            base.SaveToDB(obj);
        }

        /// <summary>
        /// Do GUI for object.
        /// </summary>
        public override bool DoGUI(GUIDataHelper dataHelper)
        {
            bool isChanged = false;
            GUILayout.BeginVertical("box");
            GUILayout.EndVertical();
            return isChanged;
        }
    }
}
