using UnityEngine;

public static class ExtensionMethods
{
	/// <summary>
	/// The first child, grandchild and so on named name, searched child by child in depth; null
	/// when there is none.
	/// </summary>
	public static Transform FindByName(this Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
			{
				return child;
			}
			Transform found = child.FindByName(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
