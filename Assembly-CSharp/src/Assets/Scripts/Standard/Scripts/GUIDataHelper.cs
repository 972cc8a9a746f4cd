using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanleVo.Simulation
{
    /// <summary>
    /// Keeps the editor's IMGUI state from one OnGUI to the next (scroll positions, open toggles, text and numbers
    /// being typed), by the key (a name or the object edited) each DoGUI asks for.
    /// </summary>
    public class GUIDataHelper
    {
        public class GUIScrollData
        {
            public Vector2 ScrollVector;
        }

        public class GUIBoolData
        {
            public bool Bool;
        }

        public class GUIIntData
        {
            public int Int;
        }

        public class GUIStringData
        {
            public string String;
        }

        private readonly Dictionary<KeyValuePair<Type, object>, object> _data = new Dictionary<KeyValuePair<Type, object>, object>();

        public GUIScrollData GetScrollData(object key)
        {
            return GetData<GUIScrollData>(key);
        }

        public GUIBoolData GetBoolData(object key)
        {
            return GetData<GUIBoolData>(key);
        }

        public GUIIntData GetIntData(object key)
        {
            return GetData<GUIIntData>(key);
        }

        public GUIStringData GetStringData(object key)
        {
            return GetData<GUIStringData>(key);
        }

        private T GetData<T>(object key) where T : new()
        {
            var dataKey = new KeyValuePair<Type, object>(typeof(T), key);
            object data;
            if (!_data.TryGetValue(dataKey, out data))
            {
                data = new T();
                _data.Add(dataKey, data);
            }
            return (T)data;
        }
    }
}
