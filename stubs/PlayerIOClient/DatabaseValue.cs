// Stand-in for the PlayerIO client SDK (no PlayerIO service here): value rules shared by DatabaseObject, DatabaseArray and the BigDB indexes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace PlayerIOClient
{
	/// <summary>
	/// Internal helpers: converting a stored value for a getter, deep copies, ordering of index values
	/// and text for ToString.
	/// </summary>
	internal static class DatabaseValue
	{
		internal static bool IsNumber(object value)
		{
			return value is int || value is uint || value is long || value is ulong || value is float || value is double;
		}

		static bool IsIntegral(object value)
		{
			return value is int || value is uint || value is long || value is ulong;
		}

		/// <summary>Reads a stored value as T: numbers convert between numeric types, other types must match.</summary>
		internal static T Read<T>(object value, string where)
		{
			if (value is T)
			{
				return (T)value;
			}
			Type target = typeof(T);
			bool numericTarget = target == typeof(int) || target == typeof(uint) || target == typeof(long) || target == typeof(float) || target == typeof(double);
			if (numericTarget && IsNumber(value))
			{
				try
				{
					return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
				}
				catch (OverflowException)
				{
					throw new PlayerIOError(ErrorCode.GeneralError, where + " holds " + Format(value) + ", which does not fit in type " + TypeName(target));
				}
			}
			throw new PlayerIOError(ErrorCode.GeneralError, where + " is of type " + TypeName(value.GetType()) + ", not " + TypeName(target));
		}

		internal static string TypeName(Type type)
		{
			if (type == typeof(int)) return "int";
			if (type == typeof(uint)) return "uint";
			if (type == typeof(long)) return "long";
			if (type == typeof(ulong)) return "ulong";
			if (type == typeof(float)) return "float";
			if (type == typeof(double)) return "double";
			if (type == typeof(bool)) return "bool";
			if (type == typeof(string)) return "string";
			if (type == typeof(byte[])) return "byte array";
			return type.Name;
		}

		/// <summary>Deep copy of a nested value: nested objects and arrays are copied, byte arrays cloned, other values are immutable.</summary>
		internal static object Copy(object value)
		{
			DatabaseObject obj = value as DatabaseObject;
			if (obj != null)
			{
				return obj.Copy(false);
			}
			DatabaseArray array = value as DatabaseArray;
			if (array != null)
			{
				return array.Copy();
			}
			byte[] bytes = value as byte[];
			if (bytes != null)
			{
				return bytes.Clone();
			}
			return value;
		}

		/// <summary>Rank of a value's kind, so that values of different kinds still sort in a fixed order.</summary>
		static int KindRank(object value)
		{
			if (value is bool) return 0;
			if (IsNumber(value)) return 1;
			if (value is string) return 2;
			if (value is DateTime) return 3;
			return 4;
		}

		/// <summary>True when two values can be ordered against each other (same kind).</summary>
		internal static bool Comparable(object a, object b)
		{
			int rank = KindRank(a);
			return rank < 4 && rank == KindRank(b);
		}

		/// <summary>Strings ordinally without regard to case, numbers numerically, dates by ticks, false before true; different kinds by kind.</summary>
		internal static int Compare(object a, object b)
		{
			int rankA = KindRank(a);
			int rankB = KindRank(b);
			if (rankA != rankB)
			{
				return rankA.CompareTo(rankB);
			}
			switch (rankA)
			{
				case 0:
					return ((bool)a).CompareTo((bool)b);
				case 1:
					if (IsIntegral(a) && IsIntegral(b))
					{
						return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
					}
					return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
				case 2:
					return string.Compare((string)a, (string)b, StringComparison.OrdinalIgnoreCase);
				case 3:
					return ((DateTime)a).Ticks.CompareTo(((DateTime)b).Ticks);
				default:
					return 0;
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
			if (value is bool)
			{
				return (bool)value ? "true" : "false";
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
	}
}
