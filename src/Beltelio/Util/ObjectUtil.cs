/*
 * Static helpers for scene objects: cloning a GameObject or component while keeping the source's
 * local transform, merging renderer bounds over a hierarchy, setting active state down a
 * hierarchy, and building a slash-separated hierarchy path. The recursive helpers walk children
 * depth-first, so their cost grows with the number of descendants.
 */
using UnityEngine;

namespace Beltelio.Util
{
	public static class ObjectUtil
	{
		/// <summary>
		/// GameObject を複製して返す
		/// </summary>
		/// <param name="prefab">複製するGameObject</param>
		/// <param name="parent">親GameObject</param>
		/// <returns></returns>
		public static GameObject CloneGameObject(GameObject prefab, Transform parent = null)
		{
			// Instantiate creates the copy unparented. It is reparented first and its local values
			// are copied afterwards. Reparenting keeps the world position, so doing it in the
			// other order would change the copied local values.
			var result = (GameObject)Object.Instantiate(prefab);
			
			if (parent != null)
			{
				result.transform.parent = parent;
			}
			else
			{
				// With no parent given, the clone becomes a sibling of the prefab. A prefab at the
				// scene root gives a clone at the root.
				result.transform.parent = prefab.transform.parent;;
			}
			
			result.transform.localPosition = prefab.transform.localPosition;
			result.transform.localRotation = prefab.transform.localRotation;
			result.transform.localScale = prefab.transform.localScale;
			
			return result;
		}
		
		/// <summary>
		/// Component を複製し、含んでいたGameObjectも複製し、指定したtransformのchildにする
		/// </summary>
		/// <param name="prefab">prefab</param>
		/// <param name="parent">親transform</param>
		/// <returns></returns>
		public static T CloneGameObject<T>(T prefab, Transform parent = null) where T : Component
		{
			var go = CloneGameObject(prefab.gameObject, parent);
			// The component is looked up on the cloned root object only, not on its children.
			return go.GetComponent<T>();
		}

		/// <summary>
		/// transformを含んだ子オブジェクトを含んだBounds情報を取得する
		/// </summary>
		/// <param name="transform"></param>
		/// <param name="pBound"></param>
		/// <param name="encapsulate"></param>
		/// <returns></returns>
		public static bool GetBoundWithChildren(Transform transform, ref Bounds pBound, ref bool encapsulate)
		{
			// When encapsulate is false, pBound holds nothing yet: the first renderer found
			// overwrites it and sets the flag, so later renderers grow it. Example: a renderer
			// with bounds (0,0,0)-(1,1,1) and a child with (2,0,0)-(3,1,1) give (0,0,0)-(3,1,1).
			// Returns true if this node or any descendant has a renderer. If none has one, pBound
			// is left untouched.
			Bounds bounds = new Bounds();	//temporaly bounds
			bool isApplied = false;
		
			if (transform.gameObject.renderer != null)
			{
				bounds = transform.gameObject.renderer.bounds;
				if(encapsulate){
					pBound.Encapsulate(bounds.min);
					pBound.Encapsulate(bounds.max);
				}else{
					pBound.min = bounds.min;
					pBound.max = bounds.max;
					encapsulate = true;
				}
				isApplied = true;
			}
			
			foreach (Transform child in transform)
			{
				if (GetBoundWithChildren(child, ref pBound, ref encapsulate))
				{
					isApplied = true;
				}
			}
		
			return isApplied;
		}
		
		/// <summary>
		/// 指定した transform より下の階層をアクティブ／非アクティブにする
		/// </summary>
		/// <param name="trans"></param>
		/// <param name="isActive"></param>
		public static void SetActiveRecursively(Transform trans, bool isActive)
		{
			// SetActive is called only when the state differs. Children are still visited when the
			// parent is being deactivated, so every descendant's own activeSelf is set as well.
			if(trans.gameObject.activeSelf != isActive){
				trans.gameObject.SetActive(isActive);
			}

			for (int i=0; i<trans.childCount; i++)
			{
				var obj = trans.GetChild(i);
				SetActiveRecursively(obj, isActive);
			}
		}
		
		/// <summary>
		/// GameObject の フルパスを取得する
		/// 
		/// オブジェクトが見つからない場合空文字を返す
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static string GetFullPath(GameObject obj)
		{
			if(obj == null) {
				Debug.LogWarning("GetFullPath(): obj is null");
				return string.Empty;
			}
			
			// Example: Child under Parent under the root object Root gives /Root/Parent/Child.
			var result = obj.name;
			
			// obj の全ての親をたどる
			for(var trans = obj.transform.parent; trans != null; trans = trans.parent)
			{
				result = trans.name + "/" + result;
			}
			result = "/" + result;
			
			return result;
		}
	}
}
