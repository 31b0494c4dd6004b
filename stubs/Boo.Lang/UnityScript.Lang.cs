// Stand-in for the UnityScript runtime (UnityScript.Lang), written for this project: only what the game calls.
using System;
using System.Collections;

namespace UnityScript.Lang
{
	public class Array : ArrayList
	{
		public System.Array ToBuiltin(Type type)
		{
			return ToArray(type);
		}
	}

	public static class UnityBuiltins
	{
		public static int parseInt(string value)
		{
			return int.Parse(value);
		}
	}

	public static class UnityRuntimeServices
	{
		class ListUpdater : IEnumerator
		{
			readonly IList list;
			int index = -1;
			public ListUpdater(IList list) { this.list = list; }
			public object Current { get { return list[index]; } }
			public bool MoveNext() { return ++index < list.Count; }
			public void Reset() { index = -1; }
			public void Set(object value) { list[index] = value; }
		}

		public static IEnumerator GetEnumerator(object obj)
		{
			if (obj == null) return new object[0].GetEnumerator();
			IEnumerator e = obj as IEnumerator;
			if (e != null) return e;
			System.Array arr = obj as System.Array;
			if ((arr != null && arr.GetType().GetElementType().IsValueType) || obj is Array) return new ListUpdater((IList)obj);
			return ((IEnumerable)obj).GetEnumerator();
		}

		public static void Update(IEnumerator e, object newValue)
		{
			ListUpdater u = e as ListUpdater;
			if (u != null) u.Set(newValue);
		}
	}
}
