/*
 * Owns the tutorial's trigger event packages, loads and saves them, and draws their editor. The
 * Serializer form is the package count followed by each package's data. In a map description, the
 * packages sit in an EventPackages array inside a TriggerEventMgr object. Process only records the
 * game instance it receives, and DoGUI lists packages by key and shows the editor for the selected
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PlayerIOClient;

namespace LanleVo.Simulation
{
    public class TriggerEventMgr
    {
        private readonly List<TriggerEventPackage> _triggerEventPackages;

        public TriggerEventMgr()
        {
            _triggerEventPackages = new List<TriggerEventPackage>();
        }

        public TriggerEventMgr(Serializer serializer)
        {
            var numTriggerEventPackages = serializer.GetInt();
            _triggerEventPackages = new List<TriggerEventPackage>(numTriggerEventPackages);
            for (var i=0; i < numTriggerEventPackages; i++)
            {
                _triggerEventPackages.Add(new TriggerEventPackage(serializer));
            }
        }

        public TriggerEventMgr(DatabaseObject mapDescObj)
        {
            // A map description without the key, or with no package array, gives an empty manager.
            if (!mapDescObj.Contains("TriggerEventMgr"))
            {
                _triggerEventPackages = new List<TriggerEventPackage>();
                return;
            }

            var mgr = mapDescObj.GetObject("TriggerEventMgr");
            var priorPackages = mgr.GetArray("EventPackages");
            if (priorPackages == null)
            {
                _triggerEventPackages = new List<TriggerEventPackage>();
                return;
            }
            _triggerEventPackages = new List<TriggerEventPackage>(priorPackages.Count);
            for (var i=0; i < priorPackages.Count; i++)
            {
                var package = priorPackages.GetObject(i);
                _triggerEventPackages.Add(new TriggerEventPackage(package));    
            }
        }



        public void Save(Serializer serializer)
        {
            serializer.Add(_triggerEventPackages.Count);
            foreach (var triggerEventPackage in _triggerEventPackages)
            {
                triggerEventPackage.Save(serializer);
            }
        }

        public void SaveToDB(DatabaseObject mapDescObj)
        {
            var mgr = new DatabaseObject();
            // The empty manager object is attached to the map description first and filled
            // afterwards; the package array is set on it last.
            mapDescObj.Set("TriggerEventMgr", mgr);
            var priorPackages = new DatabaseArray();
            foreach (var triggerEventPackage in _triggerEventPackages)
            {
                var package = new DatabaseObject();
                triggerEventPackage.SaveToDB(package);
                priorPackages.Add(package);
            }
            mgr.Set("EventPackages", priorPackages);
        }

        public GameInstance GameInstance { get; private set; }

        /// <summary>
        /// Stores the instance and does nothing else.
        /// </summary>
        public void Process(GameInstance gameInstance)
        {
            GameInstance = gameInstance;
        }

        public bool DoGUI(GUIDataHelper dataHelper)
        {
            var changed = false;
            // The scroll position and selected index are stored in the helper under fixed keys, so
            // they persist from one GUI pass to the next and are shared by any caller that uses
            // the same keys.
            var packageScrollData = dataHelper.GetScrollData("TriggerEvents");
            packageScrollData.ScrollVector = GUILayout.BeginScrollView(packageScrollData.ScrollVector);
            var selectedData = dataHelper.GetIntData("TriggerEventSelected");
            GUILayout.BeginHorizontal();
            GUILayout.BeginVertical();
            {
                GUILayout.BeginVertical("box");
                {
                    // Shows one column of buttons labelled with package keys; the index returned
                    // becomes the new selection.
                    selectedData.Int = GUILayout.SelectionGrid(selectedData.Int, _triggerEventPackages.Select(p => p.Key).ToArray(), 1);
                }
                GUILayout.EndVertical();
                if (GUILayout.Button("Add Event Package"))
                {
                    _triggerEventPackages.Add(new TriggerEventPackage());
                    changed = true;
                }
            }
            GUILayout.EndVertical();
            // The bounds check keeps an index such as -1, or one past the end of the list, from
            // drawing anything.
            if (selectedData.Int >= 0 && selectedData.Int < _triggerEventPackages.Count)
            {
                // The package GUI's result is not used, so changed reports only added packages.
                _triggerEventPackages[selectedData.Int].DoGUI(dataHelper);
            }
            // The horizontal layout is closed before the scroll view, the reverse of the order
            // they were opened.
            GUILayout.EndHorizontal();
            GUILayout.EndScrollView();
            return changed;
        }
    }
}
