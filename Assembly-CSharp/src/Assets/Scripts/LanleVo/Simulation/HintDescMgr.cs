/*
 * Keeps two string-keyed tables, one of hint descriptions and one of hint goal descriptions,
 * filled either from a Serializer stream or from XML elements, and written back through the same
 * Serializer. In the stream, each table is a count followed by its entries: a hint's key comes
 * before its body, while a goal carries its key inside its own body. Save writes in the order the
 * stream constructor reads, so the two must change together. Lookups return null for absent keys
 * instead of throwing.
 */
using System.Collections.Generic;
using System.Xml;

namespace LanleVo.Simulation
{
    public class HintDescMgr
    {
        private readonly Dictionary<string, HintDesc> _hintDescLookup = null;
        private readonly Dictionary<string, HintGoalDesc> _hintGoalDescLookup = null;

        public HintDescMgr(Serializer serializer)
        {
            // The count only sets the initial capacity; a key repeated in the stream overwrites
            // the earlier entry, so the table can end up with fewer entries than this count.
            int numHints = serializer.GetInt();
            _hintDescLookup = new Dictionary<string, HintDesc>(numHints);
            for (int i = 0; i < numHints; ++i)
            {
                string key = serializer.GetString();
                _hintDescLookup[key] = new HintDesc(serializer);
            }

            // Streams older than save version 201 have no goal section, so reading stops after the
            // hints and the goal table starts empty.
            if ((int)serializer.SaveVersion >= 201)
            {
                int numGoals = serializer.GetInt();
                _hintGoalDescLookup = new Dictionary<string, HintGoalDesc>(numGoals);
                for (int i = 0; i < numGoals; ++i)
                {
                    var desc = new HintGoalDesc(serializer);
                    _hintGoalDescLookup[desc.Key] = desc;
                }
            }
            else
            {
                _hintGoalDescLookup = new Dictionary<string, HintGoalDesc>();
            }
        }

        /// <summary>
        /// Elements are kept only when their Active value, read for the given configSet, is true;
        /// Active defaults to false, so an element without it is skipped.
        /// </summary>
        public HintDescMgr(XmlNode hintsElem, XmlNode goalsElem, int configSet)
        {
            _hintDescLookup = new Dictionary<string, HintDesc>();
            if (hintsElem != null)
            {
                XmlNodeList hintNodes = hintsElem.SelectNodes("HINT");
                if (hintNodes == null)
                    return;
                foreach (var node in hintNodes)
                {
                    var hintElem = node as XmlElement;
                    bool active = HelperFunctions.GetBoolValueInElement(hintElem, "Active", false, configSet);
                    if (!active)
                        continue;
                    var hintDesc = new HintDesc(hintElem, configSet);
                    // A later element with the same Key replaces an earlier one.
                    _hintDescLookup[hintDesc.Key] = hintDesc;
                }
            }

            _hintGoalDescLookup = new Dictionary<string, HintGoalDesc>();
            if (goalsElem != null)
            {
                XmlNodeList goalNodes = goalsElem.SelectNodes("GOAL");
                if (goalNodes == null)
                    return;
                foreach (var node in goalNodes)
                {
                    var hintElem = node as XmlElement;
                    bool active = HelperFunctions.GetBoolValueInElement(hintElem, "Active", false, configSet);
                    if (!active)
                        continue;
                    var hintDesc = new HintGoalDesc(hintElem, configSet);
                    _hintGoalDescLookup[hintDesc.Key] = hintDesc;
                }
            }
        }

        /// <summary>
        /// Goals are written whatever the version, matching the stream constructor's layout for
        /// version 201 and later.
        /// </summary>
        public void Save(Serializer serializer)
        {
            serializer.Add(_hintDescLookup.Count);
            foreach (var kvp in _hintDescLookup)
            {
                serializer.Add(kvp.Key);
                kvp.Value.Save(serializer);
            }

            serializer.Add(_hintGoalDescLookup.Count);
            foreach (var kvp in _hintGoalDescLookup)
                kvp.Value.Save(serializer);
        }

        /// <summary>
        /// Uses ContainsKey before indexing so a missing key yields null; a null key makes
        /// ContainsKey throw ArgumentNullException.
        /// </summary>
        public HintDesc GetHintDesc(string key)
        {
            return _hintDescLookup.ContainsKey(key) ? _hintDescLookup[key] : null;
        }

        public HintGoalDesc GetHintGoalDesc(string key)
        {
            return _hintGoalDescLookup.ContainsKey(key) ? _hintGoalDescLookup[key] : null;
        }
    }

    /// <summary>
    /// One hint goal: its key, display text, help URL, ordered parameter strings and map keys,
    /// loaded from a stream or XML and written back by Save.
    /// </summary>
    public class HintGoalDesc
    {
        public HintGoalDesc(Serializer serializer)
        {
            Key = serializer.GetString();
            Text = serializer.GetString();
            // HelpURL exists only from version 204; older streams leave it null, and Save writes
            // null as an empty string.
            if ((int)serializer.SaveVersion >= 204)
            {
                HelpURL = serializer.GetString();
            }

            int paramCount = serializer.GetInt();
            ParamList = new List<string>(paramCount);
            for (int i = 0; i < paramCount; ++i)
            {
                ParamList.Add(serializer.GetString());
            }

            // MapKeys is stored only from version 208, so older streams keep this empty default.
            MapKeys = string.Empty;
            if ((int)serializer.SaveVersion >= 208)
            {
                MapKeys = serializer.GetString();
            }
        }

        public HintGoalDesc(XmlNode xml, int configSet)
        {
            // A goal without a Key gets "Unknown", so several such goals collapse into one entry
            // in HintDescMgr.
            Key = HelperFunctions.GetStringValueInElement(xml, "Key", "Unknown", configSet);
            Text = HelperFunctions.GetStringValueInElement(xml, "DisplayText", string.Empty, configSet);
            HelpURL = HelperFunctions.GetStringValueInElement(xml, "HelpURL", string.Empty, configSet);
            ParamList = new List<string>();
            // Param child elements are read in document order, which is the order Save writes
            // them.
            XmlNodeList paramList = xml.SelectNodes("Param");
            if (paramList == null)
                return;
            foreach (XmlNode node in paramList)
            {
                string value = HelperFunctions.GetStringValueInNode(node, string.Empty, configSet);
                ParamList.Add(value);
            }
            MapKeys = HelperFunctions.GetStringValueInElement(xml, "MapKeys", string.Empty, configSet);
        }

        public string Key { get; private set; }
        public string Text { get; private set; }
        public List<string> ParamList { get; private set; }
        public string HelpURL { get; private set; }
        public string MapKeys { get; private set; }

        /// <summary>
        /// Field order matches the stream constructor for current versions: key, text, help URL,
        /// parameter count and values, then map keys.
        /// </summary>
        public void Save(Serializer serializer)
        {
            serializer.Add(Key ?? string.Empty);
            serializer.Add(Text ?? string.Empty);
            serializer.Add(HelpURL ?? string.Empty);
            serializer.Add(ParamList.Count);
            foreach (string str in ParamList)
            {
                serializer.Add(str ?? string.Empty);
            }
            serializer.Add(MapKeys);
        }
    }
}
