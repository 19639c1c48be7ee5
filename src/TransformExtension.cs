using UnityEngine;

/// <summary>
/// Searches a transform and its descendants depth-first and returns the first match by exact name,
/// or null.
/// </summary>
public static class TransformExtension 
{
	public static Transform Search(this Transform target, string name)
	{
		if (target.name == name) return target;
 
		for ( int i = 0; i < target.childCount; ++i)
		{
			Transform result = Search(target.GetChild(i), name);
			if (result != null)	return result;
		}
		return null;
	}
}
