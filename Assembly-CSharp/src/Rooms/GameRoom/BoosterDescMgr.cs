/*
 * Indexes booster pack descriptions by key and hands them out through LookupBoosterDesc. The index
 * is built either from BOOSTER elements in XML, skipping those whose Active check fails, or from
 * the Serializer stream. A repeated key keeps the last one loaded.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace LanleVo.Simulation
{
    public class BoosterDescMgr
    {
        private readonly Dictionary<string, BoosterDesc> _boosterDescsLookup = new Dictionary<string, BoosterDesc>();

        public BoosterDescMgr(Serializer serializer)
        {
            int count = serializer.GetInt();
            _boosterDescsLookup = new Dictionary<string, BoosterDesc>(count);
            for (int i = 0; i < count; i++)
            {
                BoosterDesc boosterDesc = new BoosterDesc(serializer);
                _boosterDescsLookup[boosterDesc.Key] = boosterDesc;
            }
        }

        public BoosterDescMgr(XmlNode elem, int configSet)
        {
            _boosterDescsLookup = new Dictionary<string, BoosterDesc>();
            if (elem == null)
            {
                return;
            }

            XmlNodeList list = elem.SelectNodes("BOOSTER");
            if (list != null)
            {
                foreach (object obj in list)
                {
                    XmlElement boosterDescElement = obj as XmlElement;

                    // false is passed as the fallback for Active, so an element has to set it true
                    // to be loaded.
                    if (!HelperFunctions.GetBoolValueInElement(boosterDescElement, "Active", false, configSet))
                    {
                        continue;
                    }

                    BoosterDesc boosterDesc = new BoosterDesc(boosterDescElement, configSet);
                    _boosterDescsLookup[boosterDesc.Key] = boosterDesc;
                }
            }
        }

        public void Save(Serializer serializer, Config.SaveType saveType)
        {
            // Client saves get a count of 0, so the client-side reader builds an empty manager and
            // no pack contents reach the client.
            if (saveType == Config.SaveType.StripForClient)
            {
                serializer.Add(0);
                return;
            }
            serializer.Add(_boosterDescsLookup.Count);
            foreach (var kv in _boosterDescsLookup)
            {
                kv.Value.Save(serializer);
            }
        }
        
        /// <summary>
        /// Returns null for an unknown key; a null key makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public BoosterDesc LookupBoosterDesc(string key)
        {
            BoosterDesc boosterDesc;
            if (_boosterDescsLookup.TryGetValue(key, out boosterDesc))
            {
                return boosterDesc;
            }
            return null;
        }
    }
}
