// Stand-in for the PlayerIO client SDK (no PlayerIO service here): a BigDB array, values by index, enumerable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace PlayerIOClient
{
	/// <summary>
	/// A BigDB array. Enumerating it gives the values in order (objects are DatabaseObject, arrays
	/// DatabaseArray). Getters take an index; a missing index or a null entry throws a PlayerIOError,
	/// except GetArray and GetObject, which return null for a null entry. Numeric getters convert
	/// between numeric types. Set past the end pads the gap with null entries.
	/// </summary>
	public class DatabaseArray : IEnumerable<object>
	{
		readonly List<object> values = new List<object>();

		public DatabaseArray()
		{
		}

		public int Count
		{
			get { return values.Count; }
		}

		/// <summary>True when the index holds a non-null value.</summary>
		public bool Contains(int index)
		{
			return index >= 0 && index < values.Count && values[index] != null;
		}

		// ---- getters ----

		public string GetString(int index) { return Get<string>(index, false); }
		public int GetInt(int index) { return Get<int>(index, false); }
		public float GetFloat(int index) { return Get<float>(index, false); }
		public double GetDouble(int index) { return Get<double>(index, false); }
		public bool GetBool(int index) { return Get<bool>(index, false); }
		public DateTime GetDateTime(int index) { return Get<DateTime>(index, false); }
		public byte[] GetBytes(int index) { return Get<byte[]>(index, false); }
		public DatabaseArray GetArray(int index) { return Get<DatabaseArray>(index, true); }
		public DatabaseObject GetObject(int index) { return Get<DatabaseObject>(index, true); }

		T Get<T>(int index, bool nullAllowed)
		{
			if (index < 0 || index >= values.Count)
			{
				throw new PlayerIOError(ErrorCode.GeneralError, "Array index " + index + " is out of range (the array has " + values.Count + " entries)");
			}
			object value = values[index];
			if (value == null)
			{
				if (nullAllowed)
				{
					return default(T);
				}
				throw new PlayerIOError(ErrorCode.GeneralError, "Array index " + index + " holds no value");
			}
			return DatabaseValue.Read<T>(value, "Array index " + index);
		}

		// ---- setters (each returns this, for chaining) ----

		public DatabaseArray Set(int index, string value) { return Store(index, value); }
		public DatabaseArray Set(int index, int value) { return Store(index, value); }
		public DatabaseArray Set(int index, uint value) { return Store(index, value); }
		public DatabaseArray Set(int index, long value) { return Store(index, value); }
		public DatabaseArray Set(int index, float value) { return Store(index, value); }
		public DatabaseArray Set(int index, double value) { return Store(index, value); }
		public DatabaseArray Set(int index, bool value) { return Store(index, value); }
		public DatabaseArray Set(int index, DateTime value) { return Store(index, value); }
		public DatabaseArray Set(int index, byte[] value) { return Store(index, value); }
		public DatabaseArray Set(int index, DatabaseObject value) { return Store(index, value); }
		public DatabaseArray Set(int index, DatabaseArray value) { return Store(index, value); }

		public DatabaseArray Add(string value) { return Store(values.Count, value); }
		public DatabaseArray Add(int value) { return Store(values.Count, value); }
		public DatabaseArray Add(uint value) { return Store(values.Count, value); }
		public DatabaseArray Add(long value) { return Store(values.Count, value); }
		public DatabaseArray Add(float value) { return Store(values.Count, value); }
		public DatabaseArray Add(double value) { return Store(values.Count, value); }
		public DatabaseArray Add(bool value) { return Store(values.Count, value); }
		public DatabaseArray Add(DateTime value) { return Store(values.Count, value); }
		public DatabaseArray Add(byte[] value) { return Store(values.Count, value); }
		public DatabaseArray Add(DatabaseObject value) { return Store(values.Count, value); }
		public DatabaseArray Add(DatabaseArray value) { return Store(values.Count, value); }

		DatabaseArray Store(int index, object value)
		{
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			if (ReferenceEquals(value, this))
			{
				throw new ArgumentException("A DatabaseArray cannot hold itself", "value");
			}
			while (values.Count <= index)
			{
				values.Add(null);
			}
			values[index] = value;
			return this;
		}

		// ---- enumeration ----

		public IEnumerator<object> GetEnumerator()
		{
			return values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		// ---- internals ----

		internal DatabaseArray Copy()
		{
			DatabaseArray copy = new DatabaseArray();
			foreach (object value in values)
			{
				copy.values.Add(DatabaseValue.Copy(value));
			}
			return copy;
		}

		public override string ToString()
		{
			StringBuilder text = new StringBuilder("[");
			for (int i = 0; i < values.Count; i++)
			{
				text.Append(i == 0 ? " " : ", ");
				object value = values[i];
				text.Append(value is DatabaseObject || value is DatabaseArray ? value.ToString() : DatabaseValue.Format(value));
			}
			text.Append(values.Count > 0 ? " ]" : "]");
			return text.ToString();
		}
	}
}
