// Stand-in for the PlayerIO client SDK (no PlayerIO service here): BigDB as a small working in-memory store of tables of DatabaseObjects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PlayerIOClient
{
	/// <summary>
	/// In-memory BigDB: tables of DatabaseObjects by key. Every operation runs on a later frame (through
	/// EngineLoop.Later), like a network call, and then calls back; its inputs are copied when it is
	/// called. Loaded objects are copies: change one and Save() it to write back. Ranges and single
	/// loads go through the indexes listed in BigDBIndexes. A failure goes to the error callback, or is
	/// logged with Debug.LogError when there is none. A host or test seeds data with Put.
	/// </summary>
	public class BigDB
	{
		readonly Dictionary<string, Dictionary<string, DatabaseObject>> tables = new Dictionary<string, Dictionary<string, DatabaseObject>>(StringComparer.Ordinal);

		public BigDB()
		{
		}

		/// <summary>Stores a copy of obj at once, replacing any object with that key. Not part of the real SDK: for a host or test.</summary>
		public void Put(string table, string key, DatabaseObject obj)
		{
			if (table == null)
			{
				throw new ArgumentNullException("table");
			}
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			Store(table, key, obj);
		}

		// ---- Load ----

		public void Load(string table, string key, Callback<DatabaseObject> successCallback)
		{
			Load(table, key, successCallback, null);
		}

		/// <summary>Calls back with a copy of the object, or null when there is none.</summary>
		public void Load(string table, string key, Callback<DatabaseObject> successCallback, Callback<PlayerIOError> errorCallback)
		{
			Run(() =>
			{
				CheckTable(table);
				CheckKey(key);
				return CopyOf(Find(table, key));
			}, successCallback, errorCallback);
		}

		public void LoadKeys(string table, string[] keys, Callback<DatabaseObject[]> successCallback)
		{
			LoadKeys(table, keys, successCallback, null);
		}

		/// <summary>Calls back with an array parallel to keys: a copy for each object found, null for each missing key.</summary>
		public void LoadKeys(string table, string[] keys, Callback<DatabaseObject[]> successCallback, Callback<PlayerIOError> errorCallback)
		{
			string[] keyList = keys == null ? null : (string[])keys.Clone();
			Run(() =>
			{
				CheckTable(table);
				if (keyList == null)
				{
					throw new PlayerIOError(ErrorCode.GeneralError, "LoadKeys on " + table + ": keys is null");
				}
				DatabaseObject[] found = new DatabaseObject[keyList.Length];
				for (int i = 0; i < keyList.Length; i++)
				{
					CheckKey(keyList[i]);
					found[i] = CopyOf(Find(table, keyList[i]));
				}
				return found;
			}, successCallback, errorCallback);
		}

		/// <summary>Calls back with a copy of the object, first storing an empty one under key when there is none.</summary>
		public void LoadOrCreate(string table, string key, Callback<DatabaseObject> successCallback, Callback<PlayerIOError> errorCallback)
		{
			Run(() =>
			{
				CheckTable(table);
				CheckKey(key);
				DatabaseObject stored = Find(table, key) ?? Store(table, key, new DatabaseObject());
				return CopyOf(stored);
			}, successCallback, errorCallback);
		}

		// ---- Index loads ----

		public void LoadSingle(string table, string index, object[] indexValue, Callback<DatabaseObject> successCallback)
		{
			LoadSingle(table, index, indexValue, successCallback, null);
		}

		/// <summary>
		/// Calls back with a copy of the first object, in the index's order, whose leading index
		/// properties equal indexValue, or null when none does.
		/// </summary>
		public void LoadSingle(string table, string index, object[] indexValue, Callback<DatabaseObject> successCallback, Callback<PlayerIOError> errorCallback)
		{
			object[] values = indexValue == null ? null : (object[])indexValue.Clone();
			Run(() =>
			{
				CheckTable(table);
				(string Property, bool Descending)[] properties = IndexProperties(table, index);
				if (values == null || values.Length == 0 || values.Length > properties.Length)
				{
					throw new PlayerIOError(ErrorCode.GeneralError, "LoadSingle on index " + table + "/" + index + " needs 1 to " + properties.Length + " index values, got " + (values == null ? 0 : values.Length));
				}
				DatabaseObject first = Indexed(table, properties).FirstOrDefault(o => MatchesPath(o, properties, values));
				return CopyOf(first);
			}, successCallback, errorCallback);
		}

		public void LoadRange(string table, string index, object[] indexPath, object start, object stop, int limit, Callback<DatabaseObject[]> successCallback)
		{
			LoadRange(table, index, indexPath, start, stop, limit, successCallback, null);
		}

		/// <summary>
		/// Calls back with copies of at most limit objects, in the index's order. indexPath values fix
		/// the leading index properties; start and stop bound the next one, both inclusive, start being
		/// where the index's order begins (the higher value on a descending property); a null bound is
		/// open. Objects lacking an index property are not in the index.
		/// </summary>
		public void LoadRange(string table, string index, object[] indexPath, object start, object stop, int limit, Callback<DatabaseObject[]> successCallback, Callback<PlayerIOError> errorCallback)
		{
			object[] path = indexPath == null ? new object[0] : (object[])indexPath.Clone();
			Run(() =>
			{
				CheckTable(table);
				(string Property, bool Descending)[] properties = IndexProperties(table, index);
				bool hasBound = start != null || stop != null;
				if (path.Length > properties.Length || (path.Length == properties.Length && hasBound))
				{
					throw new PlayerIOError(ErrorCode.GeneralError, "Index " + table + "/" + index + " has " + properties.Length + " properties: an index path of " + path.Length + " values leaves none for the range");
				}
				IEnumerable<DatabaseObject> found = Indexed(table, properties).Where(o => MatchesPath(o, properties, path));
				if (path.Length < properties.Length)
				{
					(string Property, bool Descending) ranged = properties[path.Length];
					object low = ranged.Descending ? stop : start;
					object high = ranged.Descending ? start : stop;
					found = found.Where(o => InRange(o.RawValue(ranged.Property), low, high));
				}
				return found.Take(Math.Max(0, limit)).Select(o => CopyOf(o)).ToArray();
			}, successCallback, errorCallback);
		}

		// ---- Writes ----

		public void DeleteKeys(string table, string[] keys, Callback successCallback)
		{
			DeleteKeys(table, keys, successCallback, null);
		}

		/// <summary>Removes the objects with these keys; missing keys are ignored.</summary>
		public void DeleteKeys(string table, string[] keys, Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			string[] keyList = keys == null ? null : (string[])keys.Clone();
			Run<object>(() =>
			{
				CheckTable(table);
				if (keyList == null)
				{
					throw new PlayerIOError(ErrorCode.GeneralError, "DeleteKeys on " + table + ": keys is null");
				}
				Dictionary<string, DatabaseObject> objects;
				if (tables.TryGetValue(table, out objects))
				{
					foreach (string key in keyList)
					{
						if (key != null)
						{
							objects.Remove(key);
						}
					}
				}
				return null;
			}, successCallback == null ? (Callback<object>)null : ignored => successCallback(), errorCallback);
		}

		/// <summary>DatabaseObject.Save: writes a copy (taken now) over the stored object on a later frame.</summary>
		internal void SaveObject(DatabaseObject obj, Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			string table = obj.Table;
			string key = obj.Key;
			DatabaseObject snapshot = obj.Copy(false);
			Run<object>(() =>
			{
				Store(table, key, snapshot);
				return null;
			}, successCallback == null ? (Callback<object>)null : ignored => successCallback(), errorCallback);
		}

		// ---- internals ----

		/// <summary>Runs op on a later frame; a PlayerIOError it throws goes to the error callback, otherwise its result to the success callback.</summary>
		void Run<T>(Func<T> op, Callback<T> successCallback, Callback<PlayerIOError> errorCallback)
		{
			EngineLoop.Later(() =>
			{
				T result;
				try
				{
					result = op();
				}
				catch (PlayerIOError error)
				{
					Report(errorCallback, error);
					return;
				}
				if (successCallback != null)
				{
					successCallback(result);
				}
			});
		}

		/// <summary>Calls back the error on a later frame (or logs it when there is no error callback).</summary>
		internal static void Fail(Callback<PlayerIOError> errorCallback, PlayerIOError error)
		{
			EngineLoop.Later(() => Report(errorCallback, error));
		}

		static void Report(Callback<PlayerIOError> errorCallback, PlayerIOError error)
		{
			if (errorCallback != null)
			{
				errorCallback(error);
			}
			else
			{
				Debug.LogError(error.ToString());
			}
		}

		static void CheckTable(string table)
		{
			if (string.IsNullOrEmpty(table))
			{
				throw new PlayerIOError(ErrorCode.GeneralError, "No table name given");
			}
		}

		static void CheckKey(string key)
		{
			if (key == null)
			{
				throw new PlayerIOError(ErrorCode.GeneralError, "No key given");
			}
		}

		static (string Property, bool Descending)[] IndexProperties(string table, string index)
		{
			(string Property, bool Descending)[] properties;
			if (index == null || !BigDBIndexes.Table.TryGetValue(table + "/" + index, out properties) || properties == null || properties.Length == 0)
			{
				throw new PlayerIOError(ErrorCode.GeneralError, "Table " + table + " has no index named " + index);
			}
			return properties;
		}

		DatabaseObject Find(string table, string key)
		{
			Dictionary<string, DatabaseObject> objects;
			DatabaseObject obj;
			if (tables.TryGetValue(table, out objects) && objects.TryGetValue(key, out obj))
			{
				return obj;
			}
			return null;
		}

		DatabaseObject Store(string table, string key, DatabaseObject obj)
		{
			Dictionary<string, DatabaseObject> objects;
			if (!tables.TryGetValue(table, out objects))
			{
				objects = new Dictionary<string, DatabaseObject>(StringComparer.Ordinal);
				tables[table] = objects;
			}
			DatabaseObject stored = obj.Copy(false);
			stored.Key = key;
			stored.Table = table;
			stored.Owner = this;
			objects[key] = stored;
			return stored;
		}

		static DatabaseObject CopyOf(DatabaseObject stored)
		{
			return stored == null ? null : stored.Copy(true);
		}

		/// <summary>The objects of the table that have every index property, in the index's order (ties by key).</summary>
		IEnumerable<DatabaseObject> Indexed(string table, (string Property, bool Descending)[] properties)
		{
			Dictionary<string, DatabaseObject> objects;
			if (!tables.TryGetValue(table, out objects))
			{
				return new DatabaseObject[0];
			}
			List<DatabaseObject> members = objects.Values.Where(o => properties.All(p => o.RawValue(p.Property) != null)).ToList();
			members.Sort((a, b) =>
			{
				foreach ((string Property, bool Descending) p in properties)
				{
					int order = DatabaseValue.Compare(a.RawValue(p.Property), b.RawValue(p.Property));
					if (order != 0)
					{
						return p.Descending ? -order : order;
					}
				}
				return string.CompareOrdinal(a.Key, b.Key);
			});
			return members;
		}

		static bool MatchesPath(DatabaseObject obj, (string Property, bool Descending)[] properties, object[] path)
		{
			for (int i = 0; i < path.Length; i++)
			{
				object value = obj.RawValue(properties[i].Property);
				if (path[i] == null || !DatabaseValue.Comparable(value, path[i]) || DatabaseValue.Compare(value, path[i]) != 0)
				{
					return false;
				}
			}
			return true;
		}

		static bool InRange(object value, object low, object high)
		{
			if (low != null && (!DatabaseValue.Comparable(value, low) || DatabaseValue.Compare(value, low) < 0))
			{
				return false;
			}
			if (high != null && (!DatabaseValue.Comparable(value, high) || DatabaseValue.Compare(value, high) > 0))
			{
				return false;
			}
			return true;
		}
	}
}
