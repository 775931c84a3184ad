using System;
using System.Collections.Generic;
using System.Linq;

public static class JalririaExtensions
{
	/// <summary>
	/// A new list sorted by the first key, ties by the second and so on. Equal items keep their
	/// order. Each key must give values that compare with each other (numbers, enums, bools,
	/// strings).
	/// </summary>
	public static List<T> JalririaOrderBy<T>(this List<T> list, params Func<T, object>[] keys)
	{
		if (keys.Length == 0)
			return new List<T>(list);

		IOrderedEnumerable<T> ordered = list.OrderBy(keys[0]);
		for (int i = 1; i < keys.Length; i++)
			ordered = ordered.ThenBy(keys[i]);

		return ordered.ToList();
	}
}
