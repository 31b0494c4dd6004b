// Stand-in for the Boo runtime (Boo.Lang, Boo.Lang.Runtime), written for this project: only what the game calls.
using System;
using System.Collections;
using System.Reflection;

namespace Boo.Lang
{
	[Serializable]
	public class Hash : Hashtable
	{
	}

	public interface ICallable
	{
		object Call(object[] args);
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		static bool IsNumeric(object o)
		{
			return o is int || o is long || o is double || o is float || o is short || o is byte || o is sbyte
				|| o is uint || o is ulong || o is ushort || o is decimal;
		}

		static bool IsNumericType(Type t)
		{
			return t == typeof(int) || t == typeof(long) || t == typeof(double) || t == typeof(float) || t == typeof(short)
				|| t == typeof(byte) || t == typeof(sbyte) || t == typeof(uint) || t == typeof(ulong) || t == typeof(ushort) || t == typeof(decimal);
		}

		static MethodInfo FindImplicit(Type owner, Type from, Type to)
		{
			foreach (MethodInfo m in owner.GetMethods(BindingFlags.Public | BindingFlags.Static)) {
				if (m.Name != "op_Implicit" || m.ReturnType != to) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(from)) return m;
			}
			return null;
		}

		public static object Coerce(object value, Type toType)
		{
			if (value == null) return null;
			if (toType.IsInstanceOfType(value)) return value;
			if (IsNumeric(value) && IsNumericType(toType)) return Convert.ChangeType(value, toType);
			MethodInfo m = FindImplicit(value.GetType(), value.GetType(), toType) ?? FindImplicit(toType, value.GetType(), toType);
			if (m != null) return m.Invoke(null, new object[] { value });
			return value;
		}

		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (ReferenceEquals(lhs, rhs)) return true;
			if (lhs == null) return rhs.Equals(null);
			if (rhs == null) return lhs.Equals(null);
			if (IsNumeric(lhs) && IsNumeric(rhs)) {
				if (lhs is decimal || rhs is decimal) return Convert.ToDecimal(lhs) == Convert.ToDecimal(rhs);
				if (lhs is double || rhs is double || lhs is float || rhs is float) return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
				if (lhs is ulong || rhs is ulong) return Convert.ToUInt64(lhs) == Convert.ToUInt64(rhs);
				return Convert.ToInt64(lhs) == Convert.ToInt64(rhs);
			}
			Array la = lhs as Array, ra = rhs as Array;
			if (la != null && ra != null) {
				if (la.Length != ra.Length) return false;
				for (int i = 0; i < la.Length; i++)
					if (!EqualityOperator(la.GetValue(i), ra.GetValue(i))) return false;
				return true;
			}
			return lhs.Equals(rhs) || rhs.Equals(lhs);
		}

		public static int UnboxInt32(object value)
		{
			if (value is int) return (int)value;
			if (value is string) throw new InvalidCastException("Cannot unbox a string as Int32");
			return ((IConvertible)value).ToInt32(null);
		}

		public static bool UnboxBoolean(object value)
		{
			if (value is bool) return (bool)value;
			if (value is string) throw new InvalidCastException("Cannot unbox a string as Boolean");
			return ((IConvertible)value).ToBoolean(null);
		}

		public static bool ToBool(object value)
		{
			if (value == null) return false;
			if (value is bool) return (bool)value;
			string s = value as string;
			if (s != null) return s.Length > 0;
			MethodInfo m = FindImplicit(value.GetType(), value.GetType(), typeof(bool));
			if (m != null) return (bool)m.Invoke(null, new object[] { value });
			if (value.GetType().IsValueType) return UnboxBoolean(value);
			return true;
		}

		public static string op_Addition(string lhs, string rhs)
		{
			return (lhs ?? "") + (rhs ?? "");
		}

		public static string op_Addition(string lhs, object rhs)
		{
			return (lhs ?? "") + (rhs == null ? "" : rhs.ToString());
		}
	}
}
