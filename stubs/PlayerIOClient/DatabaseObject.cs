// Stand-in for the PlayerIO client SDK (no PlayerIO service here): a BigDB object, named properties holding values, arrays and nested objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace PlayerIOClient
{
	/// <summary>
	/// A BigDB object. A host or test builds one with new DatabaseObject() and Set(...), and seeds it
	/// with BigDB.Put. Objects loaded from BigDB are copies: change them and Save() to write back.
	/// Getters without a default throw a PlayerIOError naming the property when it is missing, except
	/// GetArray and GetObject, which return null (callers test the result for null). Numeric getters
	/// convert between numeric types; other getters need the stored type.
	/// </summary>
	public class DatabaseObject : IEnumerable<KeyValuePair<string, object>>
	{
		readonly List<string> names = new List<string>();
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>The object's key in its table; null for an object not (yet) in BigDB or nested in another.</summary>
		public string Key { get; internal set; }

		/// <summary>The table the object was loaded from; null for an object not (yet) in BigDB or nested in another.</summary>
		public string Table { get; internal set; }

		/// <summary>The store that Save writes to.</summary>
		internal BigDB Owner { get; set; }

		public DatabaseObject()
		{
		}

		public int Count
		{
			get { return names.Count; }
		}

		/// <summary>The property names, in the order they were first set (a copy: safe to enumerate while changing the object).</summary>
		public ICollection<string> Properties
		{
			get { return new List<string>(names).AsReadOnly(); }
		}

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
		{
			foreach (string name in new List<string>(names))
			{
				yield return new KeyValuePair<string, object>(name, values[name]);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public bool Contains(string propertyName)
		{
			return propertyName != null && values.ContainsKey(propertyName);
		}

		// ---- getters ----

		public string GetString(string propertyName) { return Get<string>(propertyName); }
		public string GetString(string propertyName, string defaultValue) { return Get(propertyName, defaultValue); }
		public int GetInt(string propertyName) { return Get<int>(propertyName); }
		public int GetInt(string propertyName, int defaultValue) { return Get(propertyName, defaultValue); }
		public float GetFloat(string propertyName) { return Get<float>(propertyName); }
		public float GetFloat(string propertyName, float defaultValue) { return Get(propertyName, defaultValue); }
		public double GetDouble(string propertyName) { return Get<double>(propertyName); }
		public double GetDouble(string propertyName, double defaultValue) { return Get(propertyName, defaultValue); }
		public bool GetBool(string propertyName) { return Get<bool>(propertyName); }
		public bool GetBool(string propertyName, bool defaultValue) { return Get(propertyName, defaultValue); }
		public DateTime GetDateTime(string propertyName) { return Get<DateTime>(propertyName); }
		public DateTime GetDateTime(string propertyName, DateTime defaultValue) { return Get(propertyName, defaultValue); }
		public byte[] GetBytes(string propertyName) { return Get<byte[]>(propertyName); }
		public byte[] GetBytes(string propertyName, byte[] defaultValue) { return Get(propertyName, defaultValue); }

		/// <summary>Null when the property is missing.</summary>
		public DatabaseArray GetArray(string propertyName) { return Get<DatabaseArray>(propertyName, null); }
		public DatabaseArray GetArray(string propertyName, DatabaseArray defaultValue) { return Get(propertyName, defaultValue); }

		/// <summary>Null when the property is missing.</summary>
		public DatabaseObject GetObject(string propertyName) { return Get<DatabaseObject>(propertyName, null); }
		public DatabaseObject GetObject(string propertyName, DatabaseObject defaultValue) { return Get(propertyName, defaultValue); }

		T Get<T>(string propertyName)
		{
			object value;
			if (propertyName == null || !values.TryGetValue(propertyName, out value))
			{
				throw new PlayerIOError(ErrorCode.GeneralError, "Property '" + propertyName + "' does not exist" + Where());
			}
			return DatabaseValue.Read<T>(value, "Property '" + propertyName + "'" + Where());
		}

		T Get<T>(string propertyName, T defaultValue)
		{
			object value;
			if (propertyName == null || !values.TryGetValue(propertyName, out value))
			{
				return defaultValue;
			}
			return DatabaseValue.Read<T>(value, "Property '" + propertyName + "'" + Where());
		}

		string Where()
		{
			return Key != null ? " on " + Table + "/" + Key : string.Empty;
		}

		// ---- setters (each returns this, for chaining) ----

		public DatabaseObject Set(string propertyName, string value) { return Store(propertyName, value); }
		public DatabaseObject Set(string propertyName, int value) { return Store(propertyName, value); }
		public DatabaseObject Set(string propertyName, uint value) { return Store(propertyName, value); }
		public DatabaseObject Set(string propertyName, long value) { return Store(propertyName, value); }
		public DatabaseObject Set(string propertyName, float value) { return Store(propertyName, value); }
		public DatabaseObject Set(string propertyName, double value) { return Store(propertyName, value); }
		public DatabaseObject Set(string propertyName, bool value) { return Store(propertyName, value); }
		public DatabaseObject Set(string propertyName, DateTime value) { return Store(propertyName, value); }
		public DatabaseObject Set(string propertyName, byte[] value) { return Store(propertyName, value); }
		public DatabaseObject Set(string propertyName, DatabaseObject value) { return Store(propertyName, value); }
		public DatabaseObject Set(string propertyName, DatabaseArray value) { return Store(propertyName, value); }

		/// <summary>Removes the property; does nothing when it is missing.</summary>
		public DatabaseObject Remove(string propertyName)
		{
			if (propertyName != null && values.Remove(propertyName))
			{
				names.Remove(propertyName);
			}
			return this;
		}

		/// <summary>A null value removes the property.</summary>
		DatabaseObject Store(string propertyName, object value)
		{
			if (propertyName == null)
			{
				throw new ArgumentNullException("propertyName");
			}
			if (value == null)
			{
				return Remove(propertyName);
			}
			if (ReferenceEquals(value, this))
			{
				throw new ArgumentException("A DatabaseObject cannot hold itself", "value");
			}
			if (!values.ContainsKey(propertyName))
			{
				names.Add(propertyName);
			}
			values[propertyName] = value;
			return this;
		}

		// ---- saving ----

		public void Save()
		{
			Save(null, null);
		}

		public void Save(Callback successCallback)
		{
			Save(successCallback, null);
		}

		/// <summary>
		/// Writes a copy of this object over the stored one, on a later frame, then calls back. Only an
		/// object that came from BigDB (a load) can be saved; any other gives
		/// the error callback, or a logged error when there is none.
		/// </summary>
		public void Save(Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			if (Owner == null || Key == null || Table == null)
			{
				BigDB.Fail(errorCallback, new PlayerIOError(ErrorCode.GeneralError, "This DatabaseObject did not come from BigDB, so it cannot be saved"));
				return;
			}
			Owner.SaveObject(this, successCallback, errorCallback);
		}

		// ---- internals ----

		/// <summary>Deep copy. keepIdentity keeps Key, Table and the owning store (a top-level copy); a nested copy has none.</summary>
		internal DatabaseObject Copy(bool keepIdentity)
		{
			DatabaseObject copy = new DatabaseObject();
			if (keepIdentity)
			{
				copy.Key = Key;
				copy.Table = Table;
				copy.Owner = Owner;
			}
			foreach (string name in names)
			{
				copy.names.Add(name);
				copy.values[name] = DatabaseValue.Copy(values[name]);
			}
			return copy;
		}

		/// <summary>The raw stored value, or null when missing.</summary>
		internal object RawValue(string propertyName)
		{
			object value;
			return values.TryGetValue(propertyName, out value) ? value : null;
		}

		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			if (Key != null)
			{
				text.Append(Table).Append("/").Append(Key).Append(" ");
			}
			text.Append("{");
			for (int i = 0; i < names.Count; i++)
			{
				text.Append(i == 0 ? " " : ", ");
				text.Append(names[i]).Append(": ");
				object value = values[names[i]];
				text.Append(value is DatabaseObject || value is DatabaseArray ? value.ToString() : DatabaseValue.Format(value));
			}
			text.Append(names.Count > 0 ? " }" : "}");
			return text.ToString();
		}
	}
}
