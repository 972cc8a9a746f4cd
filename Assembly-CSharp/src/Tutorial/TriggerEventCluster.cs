/*
 * Holds an ordered list of tutorial events, persists them, and edits them in an immediate-mode
 * GUI. The Serializer form is the event count followed by each event's type name and its own data.
 * The database form is an Events array of objects tagged with a Type key. Both reading
 * constructors rebuild events through TriggerEvent.Create, and DoGUI adds new ones through
 * CreateNew.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayerIOClient;

namespace LanleVo.Simulation
{
    public class TriggerEventCluster
    {
        private readonly List<TriggerEvent> _triggerEvents;
    
        public TriggerEventCluster( )
        {
            _triggerEvents = new List<TriggerEvent>();
        }

        /// <summary>
        /// Reads the layout Save writes; each event's type name must be read before
        /// TriggerEvent.Create consumes that event's data.
        /// </summary>
        public TriggerEventCluster(Serializer serializer)
        {
            var numTriggerEvents = serializer.GetInt();
            _triggerEvents = new List<TriggerEvent>(numTriggerEvents);
            for(var i=0; i < numTriggerEvents; i++)
            {
                var type =serializer.GetString();
                _triggerEvents.Add(TriggerEvent.Create(type, serializer));
            }
        }

        public TriggerEventCluster(DatabaseObject obj)
        {
            // A null database object gives an empty cluster.
            if (obj == null)
            {
                _triggerEvents = new List<TriggerEvent>();
                return;
            }

            var triggerEvents = obj.GetArray("Events");
            _triggerEvents = new List<TriggerEvent>(triggerEvents.Count);
            for (var i = 0; i < triggerEvents.Count; i++)
            {
                var triggerEvent = triggerEvents.GetObject(i);
                _triggerEvents.Add(TriggerEvent.Create(triggerEvent.GetString("Type"), triggerEvent));
            }
        }

        public void Save(Serializer serializer)
        {
            serializer.Add(_triggerEvents.Count);
            foreach (var triggerEvent in _triggerEvents)
            {
                serializer.Add(triggerEvent.TriggerEventType.ToString());
                triggerEvent.Save(serializer);
            }
        }

        public void SaveToDB(DatabaseObject obj)
        {
            var triggerEventCluster = new DatabaseArray();
            foreach (var triggerEvent in _triggerEvents)
            {
                var triggerObject = new DatabaseObject();
                triggerObject.Set("Type", triggerEvent.TriggerEventType.ToString());
                triggerEvent.SaveToDB(triggerObject);
                triggerEventCluster.Add(triggerObject);
            }
            obj.Set("Events", triggerEventCluster);
        }

        /// <summary>
        /// Draws each event and then an add flow. The flow's open state lives in the helper's bool
        /// data keyed by this cluster, so it persists from one GUI pass to the next. Returns true
        /// when any drawn event reports a change.
        /// </summary>
        public bool DoGUI(GUIDataHelper dataHelper)
        {
            var changed = false;
            GUILayout.BeginVertical("box");
            {
                GUILayout.Label("Events");
                foreach (var triggerEvent in _triggerEvents)
                {
                    if (triggerEvent.DoGUI(dataHelper))
                    {
                        changed = true;
                    }
                }
                //add trigger
                var boolData = dataHelper.GetBoolData(this);
                if (!boolData.Bool)
                {
                    if (GUILayout.Button("Add Event"))
                    {
                        boolData.Bool = true; //start the add

                    }
                }
                else
                {
                    // The scroll position is also stored per cluster in the helper.
                    var scrollData = dataHelper.GetScrollData(this);
                    scrollData.ScrollVector = GUILayout.BeginScrollView(scrollData.ScrollVector);
                    // Offers one button per TriggerEventType name. CreateNew throws
                    // ArgumentOutOfRangeException for a type without a case.
                    foreach (var name in Enum.GetValues(typeof(TriggerEventType)))
                    {
                        if (GUILayout.Button(name.ToString()))
                        {
                            _triggerEvents.Add(TriggerEvent.CreateNew(name.ToString()));
                            boolData.Bool = false;
                            // Stops listing types once one is chosen; Cancel and EndScrollView
                            // still run, so the Begin and End calls stay paired.
                            break;
                        }
                    }
                    if (GUILayout.Button("Cancel"))
                    {
                        boolData.Bool = false;
                    }
                    GUILayout.EndScrollView();
                }
            }
            GUILayout.EndVertical();
            return changed;
        }
    }
}
