/*
 * Keeps BigDB objects on the client as trees of named values and moves them to and from the
 * service through Client.PlainCall. DatabaseObject stores each property in a dictionary and walks
 * dotted paths with Holder. When reading, Holder stops at a missing or non-object step; when
 * writing, it fills the gaps with new empty objects. BigDB builds the JSON arguments for load,
 * range and delete calls and turns each answer array into DatabaseObjects in ToObjects. ToObjects
 * sets Owner, so Save can later send an object back through the same client. Results and errors
 * reach callers only through the callbacks, after the request has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using PlayerIOClient.Internal;

namespace PlayerIOClient
{
	// An object of BigDB: typed properties, reached by name or by a dotted path such as "Live.MapDesc".
	public class DatabaseObject : IEnumerable<KeyValuePair<string, object>>
	{
		/// <summary>
		/// Values keep the boxed form they were set with: string, int, bool, float, DateTime,
		/// byte[], DatabaseArray or DatabaseObject. A nested object is stored as a DatabaseObject
		/// value under its own name, and Holder steps through paths that way.
		/// </summary>
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		/// <summary>
		/// BigDB.ToObjects sets this on each object it returns. Save refuses to run while it is
		/// null, so an object made with the public constructor cannot be saved.
		/// </summary>
		internal BigDB Owner;

		public DatabaseObject()
		{
		}

		/// <summary>
		/// Table and key name the stored object. Version starts as the loaded version, and each
		/// successful Save replaces it with the service's answer.
		/// </summary>
		internal DatabaseObject(string table, string key, string version)
		{
			Table = table;
			Key = key;
			Version = version;
		}

		public string Table { get; private set; }
		public string Key { get; private set; }
		internal string Version { get; set; }

		/// <summary>
		/// This is a live view of the top-level names only. It changes as properties are set and
		/// lists no nested paths, so "Live.MapDesc" shows only as "Live".
		/// </summary>
		public ICollection<string> Properties { get { return properties.Keys; } }

		public bool Contains(string path)
		{
			// Contains is false both when the last name is missing and when a step on the way is
			// missing or is not an object. Holder runs without create here, so checking never adds
			// anything.
			string name;
			DatabaseObject holder = Holder(path, false, out name);
			return holder != null && holder.properties.ContainsKey(name);
		}

		/// <summary>
		/// Each overload stores the value under the path, replacing any value already there, and
		/// creates missing intermediate objects. Each returns this so calls can chain: Set("a",
		/// 1).Set("b.c", "x") leaves a = 1 and an object b holding c = "x".
		/// </summary>
		public DatabaseObject Set(string path, string value) { return SetValue(path, value); }
		public DatabaseObject Set(string path, int value) { return SetValue(path, value); }
		public DatabaseObject Set(string path, bool value) { return SetValue(path, value); }
		public DatabaseObject Set(string path, float value) { return SetValue(path, value); }
		public DatabaseObject Set(string path, DateTime value) { return SetValue(path, value); }
		public DatabaseObject Set(string path, byte[] value) { return SetValue(path, value); }
		public DatabaseObject Set(string path, DatabaseArray value) { return SetValue(path, value); }
		public DatabaseObject Set(string path, DatabaseObject value) { return SetValue(path, value); }
		internal DatabaseObject Set(string path, object value) { return SetValue(path, value); }

		/// <summary>
		/// A missing path throws PlayerIOError, and a value of another type makes the cast throw
		/// InvalidCastException. GetInt and GetFloat convert instead of casting, so a stored float
		/// 3.6 reads back from GetInt as 4.
		/// </summary>
		public string GetString(string path) { return (string)Get(path); }
		public int GetInt(string path) { return Convert.ToInt32(Get(path)); }
		public bool GetBool(string path) { return (bool)Get(path); }
		public float GetFloat(string path) { return Convert.ToSingle(Get(path)); }
		public DateTime GetDateTime(string path) { return (DateTime)Get(path); }
		public byte[] GetBytes(string path) { return (byte[])Get(path); }
		/// <summary>
		/// Unlike the other getters, these two answer null for a missing path instead of throwing,
		/// because Contains is checked first.
		/// </summary>
		public DatabaseObject GetObject(string path) { return Contains(path) ? (DatabaseObject)Get(path) : null; }
		public DatabaseArray GetArray(string path) { return Contains(path) ? (DatabaseArray)Get(path) : null; }

		private object Get(string path)
		{
			string name;
			DatabaseObject holder = Holder(path, false, out name);
			object value;
			// Both failures get the same error: a step on the path that is missing or not an
			// object (holder is null), and a missing last name.
			if (holder == null || !holder.properties.TryGetValue(name, out value))
				throw new PlayerIOError(ErrorCode.GeneralError, "The object has no property " + path);
			return value;
		}

		private DatabaseObject SetValue(string path, object value)
		{
			string name;
			Holder(path, true, out name).properties[name] = value;
			return this;
		}

		// The object that holds the last part of a dotted path; with create, the objects on the way are made.
		private DatabaseObject Holder(string path, bool create, out string name)
		{
			// For example, "a.b.c" splits into ["a", "b", "c"]; the loop walks "a" and then "b",
			// and name becomes "c". A path without dots skips the loop and returns this, with the
			// whole path as name.
			string[] parts = path.Split('.');
			DatabaseObject holder = this;
			for (int i = 0; i < parts.Length - 1 && holder != null; i++)
			{
				object child;
				// With create, a missing step gets a new empty object, which is also assigned to
				// child so the walk continues into it.
				if (!holder.properties.TryGetValue(parts[i], out child) && create)
					holder.properties[parts[i]] = child = new DatabaseObject();
				// A value that is not a DatabaseObject, such as an int stored under "a", makes
				// holder null here and ends the loop. Without create, a missing step does the
				// same, because child stays null.
				holder = child as DatabaseObject;
			}
			name = parts[parts.Length - 1];
			return holder;
		}

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { return properties.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public void Save()
		{
			// There is no error callback, so a failure of this save is only written to the Unity
			// log by Client's plain call.
			Save(false, false, null, null);
		}

		public void Save(bool useOptimisticLock, Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			Save(useOptimisticLock, false, successCallback, errorCallback);
		}

		// With the optimistic lock, the save fails as StaleVersion when the stored object changed since this one was loaded.
		public void Save(bool useOptimisticLock, bool fullOverwrite, Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			if (Owner == null)
				throw new PlayerIOError(ErrorCode.GeneralError, "Only an object loaded from BigDB can be saved");
			// The whole object goes in PlainForm's JSON shape, together with the lock flag.
			JsonObject args = new JsonObject { ["object"] = PlainForm.ToJson(this), ["optimistic"] = useOptimisticLock };
			Owner.Client.PlainCall("bigdb/save", args, delegate(JsonNode result)
			{
				// The answer is the new stored version. Keeping it means a later optimistic save
				// is compared with this save, not with the original load.
				Version = (string)result;
				if (successCallback != null)
					successCallback();
			}, errorCallback);
		}
	}

	public class DatabaseArray
	{
		/// <summary>
		/// GetInt converts the stored value, while GetString and GetObject cast it and throw
		/// InvalidCastException on another type. An index outside 0 to Count - 1 throws from the
		/// list.
		/// </summary>
		private readonly List<object> values = new List<object>();

		public int Count { get { return values.Count; } }

		internal object this[int index] { get { return values[index]; } }

		public DatabaseArray Add(string value) { values.Add(value); return this; }
		public DatabaseArray Add(int value) { values.Add(value); return this; }
		public DatabaseArray Add(DatabaseObject value) { values.Add(value); return this; }
		internal DatabaseArray Add(object value) { values.Add(value); return this; }

		public string GetString(int index) { return (string)values[index]; }
		public int GetInt(int index) { return Convert.ToInt32(values[index]); }
		public DatabaseObject GetObject(int index) { return (DatabaseObject)values[index]; }
	}

	public class BigDB
	{
		/// <summary>
		/// All plain calls go through this client and carry its user's token. DatabaseObject.Save
		/// reaches it through Owner.
		/// </summary>
		internal readonly Client Client;

		internal BigDB(Client client)
		{
			Client = client;
		}

		public void Load(string table, string key, Callback<DatabaseObject> successCallback)
		{
			Load(table, key, successCallback, null);
		}

		// Answers null when there is no such object.
		public void Load(string table, string key, Callback<DatabaseObject> successCallback, Callback<PlayerIOError> errorCallback)
		{
			// The single key goes as a one-element array, and Objects passes on only the first
			// entry of the answer.
			Objects("bigdb/load", new JsonObject { ["table"] = table, ["keys"] = new JsonArray(key) }, successCallback, errorCallback);
		}

		public void LoadOrCreate(string table, string key, Callback<DatabaseObject> successCallback, Callback<PlayerIOError> errorCallback)
		{
			Objects("bigdb/loadorcreate", new JsonObject { ["table"] = table, ["keys"] = new JsonArray(key) }, successCallback, errorCallback);
		}

		public void LoadSingle(string table, string index, object[] indexValue, Callback<DatabaseObject> successCallback, Callback<PlayerIOError> errorCallback)
		{
			// This asks LoadRange for at most one object, with open start and stop, so the first
			// match for indexValue in index order wins. successCallback is called without a null
			// check, so it must be given.
			LoadRange(table, index, indexValue, null, null, 1, delegate(DatabaseObject[] found)
			{
				successCallback(found.Length > 0 ? found[0] : null);
			}, errorCallback);
		}

		// The objects whose index value, after the given leading values, lies between start and stop (null: open), in index order.
		public void LoadRange(string table, string index, object[] indexPath, object start, object stop, int limit, Callback<DatabaseObject[]> successCallback, Callback<PlayerIOError> errorCallback)
		{
			// Each leading index value is converted by PlainForm.ValueToJson. indexPath must not
			// be null, because the foreach reads it directly.
			JsonArray path = new JsonArray();
			foreach (object value in indexPath)
				path.Add(PlainForm.ValueToJson(value));
			JsonObject args = new JsonObject
			{
				["table"] = table, ["index"] = index, ["path"] = path, ["limit"] = limit,
				["start"] = start == null ? null : PlainForm.ValueToJson(start),
				["stop"] = stop == null ? null : PlainForm.ValueToJson(stop),
			};
			Client.PlainCall("bigdb/loadrange", args, delegate(JsonNode result)
			{
				// A null slot in the answer stays null in the array passed on, since ToObjects
				// skips it.
				successCallback(ToObjects((JsonArray)result));
			}, errorCallback);
		}

		public void DeleteKeys(string table, string[] keys, Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			// The keys are copied one by one into a JSON array. An empty key array still sends the
			// call.
			JsonArray keyList = new JsonArray();
			foreach (string key in keys)
				keyList.Add(key);
			Client.PlainCall("bigdb/delete", new JsonObject { ["table"] = table, ["keys"] = keyList }, delegate(JsonNode result)
			{
				if (successCallback != null)
					successCallback();
			}, errorCallback);
		}

		private void Objects(string path, JsonObject args, Callback<DatabaseObject> successCallback, Callback<PlayerIOError> errorCallback)
		{
			// Only element 0 of the answer reaches the callback. A null entry there arrives as
			// null, which is how a load reports that no such object exists.
			Client.PlainCall(path, args, delegate(JsonNode result)
			{
				if (successCallback != null)
					successCallback(ToObjects((JsonArray)result)[0]);
			}, errorCallback);
		}

		private DatabaseObject[] ToObjects(JsonArray json)
		{
			// The array keeps the answer's length and positions, so entry i matches the i-th
			// requested key. Null entries are skipped and left null.
			DatabaseObject[] objects = new DatabaseObject[json.Count];
			for (int i = 0; i < json.Count; i++)
			{
				if (json[i] == null)
					continue;
				objects[i] = PlainForm.FromJson((JsonObject)json[i]);
				// Without Owner, calling Save on the returned object throws.
				objects[i].Owner = this;
			}
			return objects;
		}
	}
}
