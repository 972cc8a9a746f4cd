/*
 * Collects static helpers for a Unity game client: walking GameObject hierarchies, formatting
 * numbers and durations, hashing strings into ids, drawing GUILayout edit fields, and reading
 * typed values with defaults from PlayerIO DatabaseObjects and XML config elements. The XML
 * readers all go through GetAttribute, which picks the value for a numbered config set and falls
 * back to lower-numbered sets, so configSet means the same thing in every such call. The edit
 * fields must run during an OnGUI pass, since each opens and closes a horizontal layout group, and
 * they only ever set the caller's changed flag to true, never back to false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using JetBrains.Annotations;
using PlayerIOClient;
using UnityEngine;
using Thread = System.Threading.Thread;


public static class HelperFunctions {
	private static Dictionary<string, int> _compareResults;
	private static Func<int, int> _zeroFunc;
	private static Func<string, string> _standardEditField;
	private static Dictionary<string, int> _itemPositionsList;

	/// <summary>
	/// Walks the hierarchy depth-first, adding the object's own matching components before visiting
	/// its children in transform order. When includeInactive is false, an inactive object is
	/// skipped together with its whole subtree, because its children are inactive in the hierarchy
	/// too.
	/// </summary>
	public static void GetComponentsInChildrenRecurse<T>(GameObject go, bool includeInactive, ICollection<Component> result) {
		if (!includeInactive && !go.activeInHierarchy) {
			return;
		}

		var comps = go.GetComponents<Component>();
		foreach (var c in comps) {
			if (c is T) {
				result.Add(c);
			}
		}

		for (var i = 0; i < go.transform.GetChildCount(); i++) {
			var child = go.transform.GetChild(i);
			GetComponentsInChildrenRecurse<T>(child.gameObject, includeInactive, result);
		}
	}

	/// <summary>
	/// Matches are collected as Component, so callers must cast each element to T themselves.
	/// </summary>
	public static Component[] GetComponentsInChildren<T>(GameObject go, bool includeInactive) {
		var comps = new List<Component>();
		GetComponentsInChildrenRecurse<T>(go, includeInactive, comps);
		return comps.ToArray();
	}

	/// <summary>
	/// Prepends each ancestor's name while climbing parents, so a leaf under Root/Child yields
	/// "/Root/Child/Leaf".
	/// </summary>
	public static string NameAsFullPath(GameObject go) {
		if (go == null) {
			return "Null gameObject";
		}

		var path = "/" + go.name;
		while (go.transform.parent != null) {
			go = go.transform.parent.gameObject;
			path = "/" + go.name + path;
		}

		return path;
	}

	public static string NameAsFullPath(Component component) {
		var go = component.gameObject;
		if (go == null) {
			return "No gameObject for Component";
		}

		return NameAsFullPath(go);
	}

	public static void MakeKeyframesLinear(Keyframe[] keys) {
		for (var n = 0; n < keys.Length; n++) {
			var cur = n;
			// Indices wrap around, so the first key uses the last key as its previous neighbour
			// and the last key uses the first as its next.
			var prevN = (n - 1 + keys.Length) % keys.Length;
			var nextN = (n + 1) % keys.Length;

			var curTime = keys[cur].time;
			var curVal = keys[cur].value;
			var prevTime = keys[prevN].time;
			var prevVal = keys[prevN].value;
			var nextTime = keys[nextN].time;
			var nextVal = keys[nextN].value;

			// Each tangent is the slope of the straight segment to the neighbour, which makes the
			// curve piecewise linear between keys.
			keys[cur].inTangent = (curVal - prevVal) / (curTime - prevTime);
			keys[cur].outTangent = (nextVal - curVal) / (nextTime - curTime);
		}
	}

	/// <summary>
	/// Builds the string one digit at a time from the right, inserting a comma before every third
	/// digit. Zero or negative amounts skip the loop and give "0". Traced with 1234567 and
	/// useColor: ",567" gets the color tag in front at n == 3, giving "1,234[tag],567", so the tag
	/// marks everything from the thousands digit leftward.
	/// </summary>
	public static string BuildNumberString(int amount, bool useColor) {
		var str = string.Empty;
		var n = 0;
		while (amount > 0) {
			if (n > 0) {
				if (n % 3 == 0) {
					str = "," + str;
				}

				if (useColor && n == 3) {
					str = "[#FFBAA85B]" + str;
				}
			}

			var div10 = amount / 10;
			str = (amount - div10 * 10).ToString(CultureInfo.InvariantCulture) + str;
			amount = div10;
			n++;
		}

		if (string.IsNullOrEmpty(str)) {
			str = "0";
		}

		return str;
	}

	/// <summary>
	/// These DatabaseObject readers return def when the object is null or lacks the key; a present
	/// key is read with the typed getter.
	/// </summary>
	public static int GetIntValueInObj(this DatabaseObject obj, string objName, int def) {
		if (obj == null || !obj.Contains(objName)) {
			return def;
		}

		return obj.GetInt(objName);
	}

	public static float GetFloatValueInObj(this DatabaseObject obj, string objName, float def) {
		if (obj == null || !obj.Contains(objName)) {
			return def;
		}

		return obj.GetFloat(objName);
	}

	public static T GetEnumValueInObj<T>(this DatabaseObject obj, string objName, T def) {
		if (obj == null || !obj.Contains(objName)) {
			return def;
		}

		var str = obj.GetString(objName);
		if (string.IsNullOrEmpty(str)) {
			return def;
		}

		// Enum.Parse is not wrapped here, so a stored name that matches no member of T throws,
		// unlike GetEnumValueInElement.
		return (T) Enum.Parse(typeof(T), str);
	}

	public static string GetStringValueInObj(this DatabaseObject obj, string objName, string def) {
		if (obj == null || !obj.Contains(objName)) {
			return def;
		}

		return obj.GetString(objName);
	}

	public static bool GetBoolValueInObj(this DatabaseObject obj, string objName, bool def) {
		if (obj == null || !obj.Contains(objName)) {
			return def;
		}

		return obj.GetBool(objName);
	}

	/// <summary>
	/// Reads Dur and Unit child elements through the config-set lookup. For example, Dur "2" with
	/// Unit "Hour" gives 7200. A missing element or empty duration gives 0, and a unit other than
	/// Minute, Hour or Day gives -1.
	/// </summary>
	public static int ConvertTimeElemToSeconds([NotNull] XmlNode elem, int configSet) {
		var durColl = elem.SelectSingleNode("Dur") as XmlElement;
		var unitColl = elem.SelectSingleNode("Unit") as XmlElement;
		if (durColl == null || unitColl == null) {
			return 0;
		}

		var durStr = GetAttribute(durColl, configSet);
		if (string.IsNullOrEmpty(durStr)) {
			return 0;
		}

		// Convert.ToInt32 throws on non-numeric text, so Dur must hold an integer.
		var dur = Convert.ToInt32(durStr);
		var unitStr = GetAttribute(unitColl, configSet);
		var result = -1;
		switch (unitStr) {
			case "Minute": {
				result = dur * 60;
				break;
			}
			case "Hour": {
				result = dur * 60 * 60;
				break;
			}
			case "Day": {
				result = dur * 60 * 60 * 24;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// The long form counts how many of days, hours and minutes are nonzero and joins them by that
	/// count. For example, 1 day 0 hours 5 minutes gives "1 day and 5 minutes". Seconds are
	/// ignored, and a span under a minute or a negative span yields "for less than a minute".
	/// </summary>
	public static string ShowDuration(TimeSpan diff, bool shortVersion) {
		var param = 0;
		var daypart = string.Empty;
		if (diff.Days > 0) {
			param++;
			if (diff.Days == 1) {
				daypart = "1 day";
			}
			else {
				daypart = diff.Days + " days";
			}
		}

		if (shortVersion) {
			diff = diff.Subtract(new TimeSpan(diff.Days));
			daypart += " ";
			daypart += diff.ToShortString();
			return daypart;
		}

		var hourpart = string.Empty;
		if (diff.Hours > 0) {
			param++;
			if (diff.Hours == 1) {
				hourpart = "1 hour";
			}
			else {
				hourpart = diff.Hours + " hours";
			}
		}

		var minutepart = string.Empty;
		if (diff.Minutes > 0) {
			param++;
			if (diff.Minutes == 1) {
				minutepart = "1 minute";
			}
			else {
				minutepart = diff.Minutes + " minutes";
			}
		}
		// With two parts present, the empty one is found by testing daypart, then hourpart, and
		// the remaining pair is joined with "and".
		switch (param) {
				case 3:
					return daypart + ", " + hourpart + ", and " + minutepart;
				case 2:
					if (string.IsNullOrEmpty(daypart)) {
						return hourpart + " and " + minutepart;
					}

					if (string.IsNullOrEmpty(hourpart)) {
						return daypart + " and " + minutepart;
					}

					return daypart + " and " + hourpart;
				case 1:
					return daypart + hourpart + minutepart;
				default:
					return "for less than a minute";
			}
	}

	/// <summary>
	/// ComputeHash gives 20 bytes, and each becomes two lowercase hex digits padded with a leading
	/// zero, so the result is 40 characters.
	/// </summary>
	public static string Sha1Hash(string strToHash) {
		var hasher = new UTF8Encoding();
		var toHashBytes = hasher.GetBytes(strToHash);
		var sha1 = new SHA1CryptoServiceProvider();
		var hashResult = sha1.ComputeHash(toHashBytes);
		var hashString = string.Empty;
		for (var i = 0; i < hashResult.Length; i++) {
			hashString += Convert.ToString(hashResult[i], 16).PadLeft(2, '0');
		}

		return hashString.PadLeft(40, '0');
	}

	/// <summary>
	/// Returns a unchanged when the x values match or the segment is steeper in y than in x.
	/// Otherwise x is rounded from the linear blend, z stays unrounded, and y follows the fraction
	/// of the way along x with a half-unit offset. For example, a=(0,0,0), b=(10,4,0) and percent
	/// 0.5 give x=5, xLerp 0.55 and y=round(2.2)=2.
	/// </summary>
	public static Vector3 BresenhamLerp(Vector3 a, Vector3 b, float percent) {
		if (a.x == b.x || Math.Abs(a.x - b.x) < Math.Abs(a.y - b.y)) {
			return a;
		}

		var result = new Vector3();
		// Math.Round on a double rounds halves to even, so 2.5 becomes 2.
		result.x = (float) Math.Round(((1 - percent) * a.x + percent * b.x));
		result.z = (1 - percent) * a.z + percent * b.z;
		var xLerp = (result.x - (a.x) + 0.5f) / (b.x - a.x);
		result.y = (float) Math.Round(((1 - xLerp) * a.y + xLerp * b.y));
		return result;
	}

	public static bool IsShiftDown() {
		return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
	}

	public static bool IsAltDown() {
		return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
	}

	public static bool IsCtrlDown() {
		return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
	}

	/// <summary>
	/// Generate a unique identifier.
	/// </summary>
	/// <returns>The unique identifier.</returns>
	public static string GenerateUid() {
		// Hashes a fresh GUID with MD5, keeps the first 15 hex digits (60 bits) and prints them in
		// decimal. The value is therefore always non-negative and up to 19 digits long, not 15.
		var guid = Guid.NewGuid();
		var md5 = MD5.Create();
		var hashBytes = md5.ComputeHash(guid.ToByteArray());
		var hashString = BitConverter.ToString(hashBytes).Replace("-", string.Empty);
        var min15Chars = hashString.Substring(0, 15);
		var hex16 = long.Parse(min15Chars, NumberStyles.HexNumber);
		var uid = hex16.ToString(CultureInfo.InvariantCulture);
		return uid;
	}

	/// <summary>
	/// Same reduction as GenerateUid but deterministic, so equal inputs give equal ids.
	/// ASCIIEncoding turns non-ASCII characters into '?', so inputs differing only in such
	/// characters collide.
	/// </summary>
	public static string ConvertTo15CharID(string input) {
		var enc = new ASCIIEncoding();
		var inputBytes = enc.GetBytes(input);
		var md5 = MD5.Create();
		var hashBytes = md5.ComputeHash(inputBytes);
		var hashString = BitConverter.ToString(hashBytes).Replace("-", string.Empty);
		var min15Chars = hashString.Substring(0, 15);
		var hex16 = long.Parse(min15Chars, NumberStyles.HexNumber);
		var uid = hex16.ToString(CultureInfo.InvariantCulture);
		return uid;
	}

	/// <summary>
	/// BitConverter emits uppercase hex, so the result is the first 16 uppercase hex digits of the
	/// MD5 digest.
	/// </summary>
	public static string ConvertTo16DigitHexString(string input) {
		var enc = new ASCIIEncoding();
		var inputBytes = enc.GetBytes(input);
		var md5 = MD5.Create();
		var hashBytes = md5.ComputeHash(inputBytes);
		var hashString = BitConverter.ToString(hashBytes).Replace("-", string.Empty);
		var min16Chars = hashString.Substring(0, 16);
		return min16Chars;
	}

	public static int NumberEditField(string label, int value) {
		var dummy = false;
		return NumberEditField(label,value,ref dummy);
	}
	public static int NumberEditField(string label, int value, ref bool changed) {
		return NumberEditField(label, value, input => input, input => GUILayout.TextField(input), ref changed);
	}

	/// <summary>
	/// boundsChecker is applied only when the text is empty (as boundsChecker(0)) or parses to a
	/// value different from the current one. Unparseable text such as "-" or "12a" leaves value
	/// unchanged, and the caller must feed the returned value back next frame because the field
	/// redraws from it.
	/// </summary>
	public static int NumberEditField(string label, int value, Func<int,int> boundsChecker, Func<string,string> guiFieldFunc, ref bool changed) {
		GUILayout.BeginHorizontal();
		GUILayout.Label(label, GUILayout.ExpandWidth(false));
		//changing the text makes inField the string value of value
		var inField = guiFieldFunc(value.ToString(CultureInfo.InvariantCulture));
		//inField now will be string.empty when nothing is entered
		if (string.IsNullOrEmpty(inField)) {
			var rValue = boundsChecker(0);
			if (value != rValue) {
				value = rValue;
				changed = true;
			}
		}
		else {
			int newVal;
			if (int.TryParse(inField, out newVal)) {
				if (value != newVal) {
					newVal = boundsChecker(newVal);
					value = newVal;
					changed = true;
				}
			}
		}

		GUILayout.EndHorizontal();
		return value;
	}


	/// <summary>
	/// Uses the current culture for both ToString and TryParse, unlike the int version, and an
	/// empty field resets the value to zero without any bounds check.
	/// </summary>
	public static float NumberEditField(string label, float value, ref bool changed) {
		GUILayout.BeginHorizontal();
		GUILayout.Label(label, GUILayout.ExpandWidth(false));
		//changing the text makes inField the string value of value
		var inField = GUILayout.TextField(value.ToString());
		//inField now will be string.empty when nothing is entered
		if (string.IsNullOrEmpty(inField)) {
			if (value != 0.00f) {
				value = 0.00f;
				changed = true;
			}
		} else {
			float newVal;
			if (float.TryParse(inField, out newVal)) {
				if (value != newVal) {
					value = newVal;
					changed = true;
				}
			}
		}

		GUILayout.EndHorizontal();
		return value;
	}

	public static string TextEditField(string label, string value, ref bool changed) {
		GUILayout.BeginHorizontal();
		GUILayout.Label(label, GUILayout.ExpandWidth(false));
		// A null value is drawn as an empty field; the returned "" then differs from null, so the
		// first call reports changed and turns null into "".
		var inField = GUILayout.TextField(value ?? string.Empty);
		if (inField != value) {
			value = inField;
			changed = true;
		}

		GUILayout.EndHorizontal();
		return value;
	}
	public static string TextEditField(string label, string value) {
		GUILayout.BeginHorizontal();
		GUILayout.Label(label, GUILayout.ExpandWidth(false));
		value = GUILayout.TextField(value ?? string.Empty, GUILayout.MinWidth(20f));
		GUILayout.EndHorizontal();
		return value;
	}

	public static string TextEditArea(string label, string value, ref bool changed) {
		GUILayout.BeginHorizontal();
		GUILayout.Label(label, GUILayout.ExpandWidth(false));
		var inField = GUILayout.TextArea(value ?? string.Empty, GUILayout.MinWidth(20f));
		if (inField != value) {
			value = inField;
			changed = true;
		}

		GUILayout.EndHorizontal();
		return value;
	}

	/// <summary>
	/// Returns def when the node, the element or its config-set attribute is missing, or when the
	/// text is not an integer.
	/// </summary>
	public static int GetIntValueInElement(XmlNode xml, string elemName, int def, int configSet) {
		if (xml == null) {
			return def;
		}

		var elemColl = xml.SelectSingleNode(elemName) as XmlElement;
		if (elemColl == null) {
			return def;
		}

		var valueStr = GetAttribute(elemColl, configSet);
		if (string.IsNullOrEmpty(valueStr)) {
			return def;
		}

		var result = def;
		if (Int32.TryParse(valueStr, out result)) {
			return result;
		}

		return def;
	}

	public static float GetFloatValueInElement(XmlNode xml, string elemName, float def, int configSet) {
		var elemColl = xml.SelectSingleNode(elemName) as XmlElement;
		if (elemColl == null) {
			return def;
		}

		var valueStr = GetAttribute(elemColl, configSet);
		if (string.IsNullOrEmpty(valueStr)) {
			return def;
		}

		return (float) Convert.ToDouble(valueStr, CultureInfo.InvariantCulture);
	}

	public static float GetFloatValueInNode(XmlNode xml, float def, int configSet) {
		var elemColl = xml as XmlElement;
		if (elemColl == null) {
			return def;
		}

		var valueStr = GetAttribute(elemColl, configSet);
		if (string.IsNullOrEmpty(valueStr)) {
			return def;
		}

		return (float) Convert.ToDouble(valueStr, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A name that matches no member of T falls back to def; Enum.Parse here is case-sensitive.
	/// </summary>
	public static T GetEnumValueInElement<T>(XmlNode xml, string elemName, T def, int configSet) {
		var elemColl = xml.SelectSingleNode(elemName) as XmlElement;
		if (elemColl == null) {
			return def;
		}

		var valueStr = GetAttribute(elemColl, configSet);
		if (string.IsNullOrEmpty(valueStr)) {
			return def;
		}

		try {
			return (T) Enum.Parse(typeof(T), valueStr);
		}
		catch (Exception) {
			return def;
		}
	}

	public static DateTime GetDateTimeValueInElement(XmlNode xml, string elemName, DateTime def, int configSet) {
		var valueStr = GetStringValueInElement(xml, elemName, string.Empty, configSet);
		if (string.IsNullOrEmpty(valueStr)) {
			return def;
		}

		try {
			// DateTime.Parse uses the current culture, so the same date text can parse differently
			// depending on where the game runs.
			return DateTime.Parse(valueStr);
		}
		catch (Exception) {
			return def;
		}
	}

	public static string GetStringValueInElement(XmlNode xml, string elemName, string def, int configSet) {
		var elemColl = xml.SelectSingleNode(elemName) as XmlElement;
		if (elemColl == null) {
			return def;
		}

		var valueStr = GetAttribute(elemColl, configSet);
		return string.IsNullOrEmpty(valueStr) ? def : valueStr;
	}
	public static string GetStringValueInNode(XmlNode xml, string def, int configSet) {
		var elemColl = xml as XmlElement;
		if (elemColl == null) {
			return def;
		}

		var valueStr = GetAttribute(elemColl, configSet);
		return string.IsNullOrEmpty(valueStr) ? def : valueStr;
	}

	public static bool GetBoolValueInElement(XmlNode xml, string elemName, bool def, int configSet) {
		if (xml == null) {
			return def;
		}

		var elemColl = xml.SelectSingleNode(elemName) as XmlElement;
		if (elemColl == null) {
			return def;
		}

		var valueStr = GetAttribute(elemColl, configSet);
		if (string.IsNullOrEmpty(valueStr)) {
			return def;
		}

		// Only "True", "TRUE" and "1" count as true; any other text, including lowercase "true",
		// gives false.
		switch (valueStr) {
			case "True":
			case "TRUE":
			case "1":
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Tries the attribute for configSet first, then each lower set down to the base "value". For
	/// example, configSet 2 checks value2, then value1, then value. A negative configSet checks
	/// only "value", and null is returned when none of them is non-empty.
	/// </summary>
	private static string GetAttribute(XmlElement elem, int configSet) {
		for (var i = Math.Max(configSet, 0); i >= 0; i--) {
			var valueStr = elem.GetAttribute(ValueTag(i));
			if (!string.IsNullOrEmpty(valueStr)) {
				return valueStr;
			}
		}

		return null;
	}

	/// <summary>
	/// Set 0 and below share the unnumbered "value" attribute, so "value0" is never read.
	/// </summary>
	private static string ValueTag(int n) {
		if (n < 1) {
			return "value";
		}

		return "value" + n;
	}
}
