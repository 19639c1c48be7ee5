/*
 * Runs in edit mode. Ticking changeAtlas or makePixelPerfect in the inspector makes the next
 * Update apply that action to every UISprite on this object and its descendants, then clears the
 * flag so the action runs once.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UISpriteSupportComponent : MonoBehaviour
{
	public UIAtlas atlas;
	public bool changeAtlas;
	public bool makePixelPerfect;

	void Update()
	{
		if (changeAtlas)
		{
			ChangeAtlasAll();
			changeAtlas = false;
		}
		
		if (makePixelPerfect)
		{
			MakePixelPerfectAll();
			makePixelPerfect = false;
		}
	}

	public void ChangeAtlasAll()
	{
		var l_UIWidgetList = new List<UISprite>();

		var l_Targets = GetChildrenByComponent<UISprite>(transform, l_UIWidgetList);
		foreach (var item in l_Targets)
		{
			item.atlas = atlas;
		}
	}

	public void MakePixelPerfectAll()
	{
		var l_UIWidgetList = new List<UISprite>();
		
		var l_Targets = GetChildrenByComponent<UISprite>(transform, l_UIWidgetList);
		foreach (var item in l_Targets)
		{
			item.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Walks depth-first, parent before children, appending to the list passed in and returning
	/// that same list. Inactive children are included, because Transform enumeration does not skip
	/// them.
	/// </summary>
	private List<T> GetChildrenByComponent<T>(Transform obj, List<T> inFindComponents) where T : Component
	{
		if (obj != null)
		{
			var l_Component = obj.GetComponent<T>();
			if (l_Component != null)
				inFindComponents.Add(l_Component);

			foreach (Transform child in obj)
			{
				GetChildrenByComponent<T>(child, inFindComponents);
			}
		}

		return inFindComponents;
	}
}
