/*
 * Holds one hint's display text, timing, priority, show limits, dependency, anchor, help link, map
 * keys and allowed goals, read either from XML config or from a save. Save always writes the
 * newest layout and writes null strings as empty. After a round trip, an XML Dependency of null
 * therefore reads back as an empty string.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation {
	public class HintDesc {
		public HintDesc(Serializer serializer) {
			Key = serializer.GetString();
			DisplayStyle = serializer.GetString();
			LargeText = serializer.GetString();
			SmallText = serializer.GetString();
			OKText = serializer.GetString();
			Timing = serializer.GetFloat();
			Priority = serializer.GetInt();
			// Older saves hold a float and an int here, which are read and dropped to keep the
			// stream aligned.
			if (serializer.SaveVersion < SaveVersion.UVU_AUTO_HINT_MIN_VALUES) {
				// we don't want TargetX and Y any more
				serializer.GetFloat();
				serializer.GetInt();
			}
			TimingAddition = serializer.GetFloat();
			MaxTimesSession = serializer.GetInt();
			MaxTimesAlways = serializer.GetInt();
			Dependency = serializer.GetString();
			// Enum.Parse throws when the saved anchor name is not a HintPromptAnchor member.
			HintPromptAnchor = (HintPromptAnchor)System.Enum.Parse(typeof(HintPromptAnchor), serializer.GetString()); ;
			// HelpURL and MapKeys exist only from these save versions on; older saves leave them
			// null.
			if ((int)serializer.SaveVersion >= 204) {
				HelpURL = serializer.GetString();
			}
			if ((int)serializer.SaveVersion >= 208) {
				MapKeys = serializer.GetString();
			}

			// Saves from before goal lists get an empty, non-null list, so AllowedGoals can always
			// be enumerated.
			if (serializer.SaveVersion < SaveVersion.AddHintGoals) {
				AllowedGoals = new List<string>();
			} else {
				int allowedGoalsCount = serializer.GetInt();
				AllowedGoals = new List<string>(allowedGoalsCount);
				while(allowedGoalsCount > 0) {
					allowedGoalsCount--;
					AllowedGoals.Add(serializer.GetString());
				}
			}
		}

		public HintDesc(System.Xml.XmlNode xml, int configSet) {
			Key = HelperFunctions.GetStringValueInElement(xml, "Key", "Unknown", configSet);
			DisplayStyle = HelperFunctions.GetStringValueInElement(xml, "DisplayStyle", "Standard", configSet);
			LargeText = HelperFunctions.GetStringValueInElement(xml, "LargeText", string.Empty, configSet);
			SmallText = HelperFunctions.GetStringValueInElement(xml, "SmallText", string.Empty, configSet);
			OKText = HelperFunctions.GetStringValueInElement(xml, "OKText", string.Empty, configSet);
			Timing = HelperFunctions.GetFloatValueInElement(xml, "Timing", 1.0f, configSet);
			Priority = HelperFunctions.GetIntValueInElement(xml, "Priority", 1, configSet);
			TimingAddition = HelperFunctions.GetFloatValueInElement(xml, "TimingAddition", 0.0f, configSet);
			MaxTimesSession = HelperFunctions.GetIntValueInElement(xml, "MaxTimesSession", 1, configSet);
			MaxTimesAlways = HelperFunctions.GetIntValueInElement(xml, "MaxTimesAlways", 1, configSet);
			Dependency = HelperFunctions.GetStringValueInElement(xml, "Dependency", null, configSet);
			HintPromptAnchor = HelperFunctions.GetEnumValueInElement<HintPromptAnchor>(xml, "Anchor", HintPromptAnchor.Top, configSet);
			HelpURL = HelperFunctions.GetStringValueInElement(xml, "HelpURL", string.Empty, configSet);
			MapKeys = HelperFunctions.GetStringValueInElement(xml, "MapKeys", string.Empty, configSet);
			// Goals is a comma-separated list. Empty pieces are dropped and the rest are trimmed,
			// so "a, b,,c" gives a, b and c.
			string goalList = HelperFunctions.GetStringValueInElement(xml, "Goals", string.Empty, configSet);
			string[] goalHintSplit = goalList.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries);
			AllowedGoals = new List<string>(goalHintSplit.Length);
			for (int i = 0; i < goalHintSplit.Length; i++) {
				AllowedGoals.Add(goalHintSplit[i].Trim());
			}
		}

		public string Key { get; private set; }
		public string DisplayStyle { get; private set; }
		public string LargeText { get; private set; }
		public string SmallText { get; private set; }
		public string OKText { get; private set; }
		public float Timing { get; private set; }
		public int Priority { get; private set; }
		public float TimingAddition { get; private set; }
		public int MaxTimesSession { get; private set; }
		public int MaxTimesAlways { get; private set; }
		public string Dependency { get; private set; }
		public string HelpURL { get; private set; }
		public List<string> AllowedGoals { get; private set; }
		public string MapKeys { get; private set; }
		public HintPromptAnchor HintPromptAnchor { get; private set; }
		/// <summary>
		/// Field order must match the newest-version path of the serializer constructor.
		/// </summary>
		public void Save(Serializer serializer) {
			serializer.Add(Key ?? string.Empty);
			serializer.Add(DisplayStyle ?? string.Empty);
			serializer.Add(LargeText ?? string.Empty);
			serializer.Add(SmallText ?? string.Empty);
			serializer.Add(OKText ?? string.Empty);
			serializer.Add(Timing);
			serializer.Add(Priority);
			serializer.Add(TimingAddition);
			serializer.Add(MaxTimesSession);
			serializer.Add(MaxTimesAlways);
			serializer.Add(Dependency ?? string.Empty);
			serializer.Add(HintPromptAnchor.ToString());
			serializer.Add(HelpURL ?? string.Empty);
			serializer.Add(MapKeys ?? string.Empty);
			serializer.Add(AllowedGoals.Count);
			foreach (string goal in AllowedGoals) {
				serializer.Add(goal);
			}
		}
	}
}
