/*
 * Groups tutorial triggers under one condition type, Any by default, and persists them in two
 * formats. The Serializer form is the condition name, the trigger count, and then each trigger's
 * type name followed by its own data. The database form stores the condition name and a Triggers
 * array of objects, each tagged with a Type key. The constructors read these layouts back through
 * Trigger.Create, and DoGUI draws every trigger inside a box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PlayerIOClient;

namespace LanleVo.Simulation
{
    public class TriggerCluster
    {
        private TriggerConditionType _triggerConditionType = TriggerConditionType.Any;
        private readonly List<Trigger> _triggers = new List<Trigger>();

        public TriggerCluster()
        {

        }

        public TriggerCluster(Serializer serializer)
        {
            // Enum.Parse throws if the stored condition name is not a TriggerConditionType member.
            _triggerConditionType = (TriggerConditionType)Enum.Parse(typeof(TriggerConditionType), serializer.GetString());
            var count = serializer.GetInt();
            _triggers = new List<Trigger>(count);
            for (var i=0; i < count; i++)
            {
                var type = serializer.GetString();
                _triggers.Add(Trigger.Create(type, serializer));
            }
        }

        public TriggerCluster(DatabaseObject obj)
        {
            // A null database object yields an empty cluster with condition Any.
            if (obj == null)
            {
                _triggers = new List<Trigger>();
                return;
            }
            _triggerConditionType = (TriggerConditionType)Enum.Parse(typeof(TriggerConditionType), obj.GetString("TriggerConditionType"));
            var triggers = obj.GetArray("Triggers");
            _triggers = new List<Trigger>(triggers.Count);
            for (var i = 0; i < triggers.Count; i++)
            {
                var trigger = triggers.GetObject(i);
                _triggers.Add(Trigger.Create(trigger.GetString("Type"), trigger));
            }
        }

        public void Save(Serializer serializer)
        {
            serializer.Add(_triggerConditionType.ToString());
            serializer.Add(_triggers.Count);
            foreach (var trigger in _triggers)
            {
                // The type name is written before the trigger's data because the reading
                // constructor must read it first to choose what to create.
                serializer.Add(trigger.TriggerType.ToString());
                trigger.Save(serializer);
            }
        }

	    public virtual void SaveToDB(DatabaseObject obj)
	    {
            obj.Set("TriggerConditionType", _triggerConditionType.ToString());
            var triggerArray = new DatabaseArray();
            foreach (var trigger in _triggers)
            {
                var triggerObject = new DatabaseObject();
                triggerObject.Set("Type", trigger.TriggerType.ToString());
                trigger.SaveToDB(triggerObject);
                triggerArray.Add(triggerObject);
            }
            obj.Set("Triggers", triggerArray);
	    }

        public bool DoGUI(string label, GUIDataHelper dataHelper)
        {
            var changed = false;
            GUILayout.BeginVertical("box");
            {
                GUILayout.Label(label);
                // Every trigger is drawn even after one reports a change; the result is true if
                // any trigger changed.
                foreach (var trigger in _triggers)
                {
                    if (trigger.DoGUI(dataHelper))
                    {
                        changed = true;
                    }
                }
            }
            GUILayout.EndVertical();
            return changed;
        }
    }
}
