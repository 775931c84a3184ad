/*
 * Adds valueToAdd to the key's count, inserting the key with that value when it is absent.
 */
using System.Collections.Generic;

public static class ClassExtensions
{
	public static void AddOrIncrement<T>(this Dictionary<T,int> thisDict, T key, int valueToAdd)
	{
		if (thisDict.ContainsKey(key))
			thisDict[key] += valueToAdd;
		else
			thisDict.Add(key, valueToAdd);
	}
}
