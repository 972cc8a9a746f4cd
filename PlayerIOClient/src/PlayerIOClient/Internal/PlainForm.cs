using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;

namespace PlayerIOClient.Internal
{
	// The plain form that BigDB objects and the calls 002 has no messages for (BigDB, ErrorLog, partner pay)
	// travel in between this library and the service stand-in: JSON posted to endpoint/path; the answer is
	// {"result": ...} or {"error": code, "message": text}. A value is [identifier330 type, value].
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
			DatabaseObject obj = new DatabaseObject((string)json["table"], (string)json["key"], (string)json["version"]);
			PropertiesFromJson(obj, (JsonObject)json["properties"]);
			return obj;
		}

		public static JsonObject PropertiesToJson(DatabaseObject obj)
		{
			JsonObject properties = new JsonObject();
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
			DatabaseObject obj = value as DatabaseObject;
			if (obj != null)
				return new JsonArray((int)identifier12.identifier330.Obj, PropertiesToJson(obj));
			DatabaseArray array = value as DatabaseArray;
			if (array != null)
			{
				JsonArray items = new JsonArray();
				for (int i = 0; i < array.Count; i++)
					items.Add(ValueToJson(array[i]));
				return new JsonArray((int)identifier12.identifier330.Array, items);
			}
			if (value is string) return new JsonArray((int)identifier12.identifier330.String, (string)value);
			if (value is int) return new JsonArray((int)identifier12.identifier330.Int, (int)value);
			if (value is uint) return new JsonArray((int)identifier12.identifier330.UInt, (uint)value);
			if (value is long) return new JsonArray((int)identifier12.identifier330.Long, (long)value);
			if (value is bool) return new JsonArray((int)identifier12.identifier330.Bool, (bool)value);
			if (value is float) return new JsonArray((int)identifier12.identifier330.Float, (float)value);
			if (value is double) return new JsonArray((int)identifier12.identifier330.Double, (double)value);
			if (value is byte[]) return new JsonArray((int)identifier12.identifier330.ByteArray, Convert.ToBase64String((byte[])value));
			if (value is DateTime) return new JsonArray((int)identifier12.identifier330.DateTime, ((DateTime)value).ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
			throw new ArgumentException("BigDB cannot hold a " + value.GetType().Name);
		}

		public static object ValueFromJson(JsonArray json)
		{
			JsonNode value = json[1];
			switch ((identifier12.identifier330)(int)json[0])
			{
				case identifier12.identifier330.String: return (string)value;
				case identifier12.identifier330.Int: return (int)value;
				case identifier12.identifier330.UInt: return (uint)value;
				case identifier12.identifier330.Long: return (long)value;
				case identifier12.identifier330.Bool: return (bool)value;
				case identifier12.identifier330.Float: return (float)value;
				case identifier12.identifier330.Double: return (double)value;
				case identifier12.identifier330.ByteArray: return Convert.FromBase64String((string)value);
				case identifier12.identifier330.DateTime: return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
				case identifier12.identifier330.Array:
					DatabaseArray array = new DatabaseArray();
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
