// Stand-in for the PlayerIO client SDK (no PlayerIO service here): a room message, a type and a list of values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PlayerIOClient
{
	/// <summary>
	/// A message: a type and values (string, int, uint, long, ulong, float, double, bool, byte[],
	/// DateTime, or null). Getters take the value's index and convert with Convert.ToXxx when the
	/// stored type differs (an int read with GetDouble works); a missing index or a value that cannot
	/// be converted throws a PlayerIOError.
	/// </summary>
	public class Message
	{
		readonly List<object> values = new List<object>();

		public string Type { get; private set; }

		public int Count
		{
			get { return values.Count; }
		}

		Message(string type)
		{
			Type = type;
		}

		public static Message Create(string type, params object[] args)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			Message message = new Message(type);
			if (args != null)
			{
				foreach (object arg in args)
				{
					if (!IsSupported(arg))
					{
						throw new ArgumentException("PlayerIO stand-in: a message cannot hold a value of type " + arg.GetType().Name + " (message " + type + ")");
					}
					message.values.Add(arg is byte[] ? ((byte[])arg).Clone() : arg);
				}
			}
			return message;
		}

		static bool IsSupported(object value)
		{
			return value == null || value is string || value is int || value is uint || value is long || value is ulong
				|| value is float || value is double || value is bool || value is byte[] || value is DateTime;
		}

		public string GetString(uint index) { return GetString((int)index); }
		public int GetInt(uint index) { return GetInt((int)index); }
		public long GetLong(uint index) { return GetLong((int)index); }
		public float GetFloat(uint index) { return GetFloat((int)index); }
		public double GetDouble(uint index) { return GetDouble((int)index); }
		public bool GetBoolean(uint index) { return GetBoolean((int)index); }
		public byte[] GetByteArray(uint index) { return GetByteArray((int)index); }
		public DateTime GetDateTime(uint index) { return GetDateTime((int)index); }

		public string GetString(int index)
		{
			object value = ValueAt(index);
			return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public int GetInt(int index) { return Read(index, "int", v => Convert.ToInt32(v, CultureInfo.InvariantCulture)); }
		public long GetLong(int index) { return Read(index, "long", v => Convert.ToInt64(v, CultureInfo.InvariantCulture)); }
		public float GetFloat(int index) { return Read(index, "float", v => Convert.ToSingle(v, CultureInfo.InvariantCulture)); }
		public double GetDouble(int index) { return Read(index, "double", v => Convert.ToDouble(v, CultureInfo.InvariantCulture)); }
		public bool GetBoolean(int index) { return Read(index, "bool", v => Convert.ToBoolean(v, CultureInfo.InvariantCulture)); }
		public DateTime GetDateTime(int index) { return Read(index, "DateTime", v => Convert.ToDateTime(v, CultureInfo.InvariantCulture)); }

		public byte[] GetByteArray(int index)
		{
			object value = ValueAt(index);
			if (value == null)
			{
				return null;
			}
			byte[] bytes = value as byte[];
			if (bytes == null)
			{
				throw new PlayerIOError(ErrorCode.GeneralError, "Message " + Type + ": value " + index + " is of type " + value.GetType().Name + ", not byte[]");
			}
			return (byte[])bytes.Clone();
		}

		object ValueAt(int index)
		{
			if (index < 0 || index >= values.Count)
			{
				throw new PlayerIOError(ErrorCode.GeneralError, "Message " + Type + " has no value at index " + index + " (it has " + values.Count + ")");
			}
			return values[index];
		}

		T Read<T>(int index, string typeName, Func<object, T> convert)
		{
			object value = ValueAt(index);
			if (value == null)
			{
				throw new PlayerIOError(ErrorCode.GeneralError, "Message " + Type + ": value " + index + " is null, not " + typeName);
			}
			try
			{
				return convert(value);
			}
			catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
			{
				throw new PlayerIOError(ErrorCode.GeneralError, "Message " + Type + ": value " + index + " (" + value.GetType().Name + " " + Format(value) + ") cannot be read as " + typeName);
			}
		}

		internal static string Format(object value)
		{
			if (value == null)
			{
				return "null";
			}
			if (value is string)
			{
				return "\"" + value + "\"";
			}
			if (value is byte[])
			{
				return "byte[" + ((byte[])value).Length + "]";
			}
			if (value is DateTime)
			{
				return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>Lists the type and the values, e.g. Message "ServerMessage" [0] Int32 5, [1] String "hi".</summary>
		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			text.Append("Message \"").Append(Type).Append("\"");
			for (int i = 0; i < values.Count; i++)
			{
				text.Append(i == 0 ? " " : ", ");
				text.Append("[").Append(i).Append("] ");
				text.Append(values[i] == null ? "null" : values[i].GetType().Name + " " + Format(values[i]));
			}
			return text.ToString();
		}
	}
}
