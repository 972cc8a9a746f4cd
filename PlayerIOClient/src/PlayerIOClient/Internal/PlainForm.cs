/*
 * Converts BigDB objects and their values to and from System.Text.Json nodes. ToJson and FromJson
 * wrap a whole object, adding its table, key and version around a properties map. PropertiesToJson
 * and PropertiesFromJson walk that map. ValueToJson and ValueFromJson turn each value into a
 * type-tagged pair, and they recurse for nested objects and arrays. All methods are static and
 * share no state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace PlayerIOClient.Internal
{
	// The plain form that BigDB objects and the calls 002 has no messages for (BigDB, ErrorLog, partner pay)
	// travel in between this library and the service stand-in: JSON posted to endpoint/path; the answer is
	// {"result": ...} or {"error": code, "message": text}. A value is [DatabaseValueType type, value].
	public static class PlainForm
	{
		public static JsonObject ToJson(DatabaseObject obj)
		{
			return new JsonObject
			{
				["table"] = obj.Table,
				["key"] = obj.Key,
				["version"] = obj.Version,
				["properties"] = PropertiesToJson(obj),
			};
		}

		public static DatabaseObject FromJson(JsonObject json)
		{
			// If "properties" is absent, the cast gives null and the foreach in PropertiesFromJson
			// throws NullReferenceException.
			DatabaseObject obj = new DatabaseObject((string)json["table"], (string)json["key"], (string)json["version"]);
			PropertiesFromJson(obj, (JsonObject)json["properties"]);
			return obj;
		}

		public static JsonObject PropertiesToJson(DatabaseObject obj)
		{
			JsonObject properties = new JsonObject();
			// Every value goes through ValueToJson, so one unsupported value type aborts the whole
			// conversion with ArgumentException.
			foreach (KeyValuePair<string, object> property in obj)
				properties[property.Key] = ValueToJson(property.Value);
			return properties;
		}

		public static void PropertiesFromJson(DatabaseObject obj, JsonObject properties)
		{
			foreach (KeyValuePair<string, JsonNode> property in properties)
				obj.Set(property.Key, ValueFromJson((JsonArray)property.Value));
		}

		public static JsonArray ValueToJson(object value)
		{
			// Objects and arrays are tested first because they recurse. A nested object is written
			// as properties only, without table, key or version.
			DatabaseObject obj = value as DatabaseObject;
			if (obj != null)
				return new JsonArray((int)ApiChannel.DatabaseValueType.Obj, PropertiesToJson(obj));
			DatabaseArray array = value as DatabaseArray;
			if (array != null)
			{
				JsonArray items = new JsonArray();
				for (int i = 0; i < array.Count; i++)
					items.Add(ValueToJson(array[i]));
				return new JsonArray((int)ApiChannel.DatabaseValueType.Array, items);
			}
			// The tag is the enum's integer value, so an int 5 becomes [Int code, 5]. A null value
			// matches no branch and reaches value.GetType(), which throws NullReferenceException.
			if (value is string) return new JsonArray((int)ApiChannel.DatabaseValueType.String, (string)value);
			if (value is int) return new JsonArray((int)ApiChannel.DatabaseValueType.Int, (int)value);
			if (value is uint) return new JsonArray((int)ApiChannel.DatabaseValueType.UInt, (uint)value);
			if (value is long) return new JsonArray((int)ApiChannel.DatabaseValueType.Long, (long)value);
			if (value is bool) return new JsonArray((int)ApiChannel.DatabaseValueType.Bool, (bool)value);
			if (value is float) return new JsonArray((int)ApiChannel.DatabaseValueType.Float, (float)value);
			if (value is double) return new JsonArray((int)ApiChannel.DatabaseValueType.Double, (double)value);
			// Byte arrays travel as Base64 strings, so {1, 2, 3} becomes "AQID".
			if (value is byte[]) return new JsonArray((int)ApiChannel.DatabaseValueType.ByteArray, Convert.ToBase64String((byte[])value));
			// The value is converted to UTC before the round-trip "o" format is applied.
			// ValueFromJson parses it back with RoundtripKind, so the result has Kind Utc.
			if (value is DateTime) return new JsonArray((int)ApiChannel.DatabaseValueType.DateTime, ((DateTime)value).ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
			throw new ArgumentException("BigDB cannot hold a " + value.GetType().Name);
		}

		public static object ValueFromJson(JsonArray json)
		{
			JsonNode value = json[1];
			// Every tag not listed below, including Obj and any unknown code, falls to default and
			// is read as an object.
			switch ((ApiChannel.DatabaseValueType)(int)json[0])
			{
				case ApiChannel.DatabaseValueType.String: return (string)value;
				// Each explicit JsonNode cast throws if the node holds a different JSON type.
				case ApiChannel.DatabaseValueType.Int: return (int)value;
				case ApiChannel.DatabaseValueType.UInt: return (uint)value;
				case ApiChannel.DatabaseValueType.Long: return (long)value;
				case ApiChannel.DatabaseValueType.Bool: return (bool)value;
				case ApiChannel.DatabaseValueType.Float: return (float)value;
				case ApiChannel.DatabaseValueType.Double: return (double)value;
				case ApiChannel.DatabaseValueType.ByteArray: return Convert.FromBase64String((string)value);
				case ApiChannel.DatabaseValueType.DateTime: return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
				case ApiChannel.DatabaseValueType.Array:
					DatabaseArray array = new DatabaseArray();
					// Items are decoded recursively and in their original order.
					foreach (JsonNode item in (JsonArray)value)
						array.Add(ValueFromJson((JsonArray)item));
					return array;
				default:
					DatabaseObject obj = new DatabaseObject();
					PropertiesFromJson(obj, (JsonObject)value);
					return obj;
			}
		}
	}
}
