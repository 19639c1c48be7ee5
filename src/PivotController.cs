/*
 * Moves an object's pivot by shifting its children so the parent's origin lands on the extreme
 * child of each chosen side, remembering the shift in offset so it can be undone.
 * SetPivotByChildren first undoes any earlier shift, picks unassigned extreme children by sorting
 * local positions, then subtracts the new offset from every child; ResetChildrenOffset adds it
 * back and ResetPivot also clears the choices.
 */
using UnityEngine;
using System.Collections.Generic;

public class PivotController : MonoBehaviour
{
    public enum PivotX
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }

    public enum PivotY
    {
        Down = 0,
        Center = 1,
        Up = 2,
    }

    public enum PivotZ
    {
        Back = 0,
        Center = 1,
        Forward = 2,
    }

    public PivotX pivotX = PivotX.Center;
    public PivotY pivotY = PivotY.Center;
    public PivotZ pivotZ = PivotZ.Center;

    [SerializeField]
    public Transform left;
    [SerializeField]
    public Transform right;
    [SerializeField]
    public Transform down;
    [SerializeField]
    public Transform up;
    [SerializeField]
    public Transform back;
    [SerializeField]
    public Transform forward;
    public Vector3 offset;

    [ContextMenu("Set Pivot By Children")]
    public void SetPivotByChildren()
    {
		// Undoing first makes the sorts see unshifted positions and keeps offsets from stacking
		// over repeated runs.
		ResetChildrenOffset();

        //各座標の子供の名前をセットする

        if (transform.childCount < 2)
        {
            // Stops with an error when fewer than two children exist; the undo above has already
            // run.
            Debug.LogError("Placing two or more children.");
            return;
        }

        List<Transform> children = new List<Transform>();

        for (int i = 0; i < transform.childCount; ++i)
        {
            children.Add(transform.GetChild(i));
        }

		if(left == null)
		{
			// Ascending sorts put the minimum first and descending ones the maximum; only
			// references still null are filled, so ones set in the inspector are kept.
			children.Sort
			(
				(t1,t2)=>
				{
    	            return t1.localPosition.x.CompareTo(t2.localPosition.x);
				}
			);
			left = children[0].transform;
		}

		if(right == null)
		{
			children.Sort
			(
				(t1,t2)=>
				{
            	    return t2.localPosition.x.CompareTo(t1.localPosition.x);
				}
			);
			right = children[0].transform;
		}

        if (down == null)
        {
            children.Sort
			(
				(t1, t2) =>
				{
                    return t1.localPosition.y.CompareTo(t2.localPosition.y);
				}
			);
            down = children[0].transform;
        }

        if (up == null)
        {
            children.Sort
			(
				(t1, t2) =>
				{
                    return t2.localPosition.y.CompareTo(t1.localPosition.y);
				}
			);
            up = children[0].transform;
        }

        if (back == null)
        {
            children.Sort
			(
				(t1, t2) =>
				{
                    return t1.localPosition.z.CompareTo(t2.localPosition.z);
				}
			);
            back = children[0].transform;
        }

        if (forward == null)
        {
            children.Sort
			(
				(t1, t2) =>
				{
                    return t2.localPosition.z.CompareTo(t1.localPosition.z);
				}
			);
            forward = children[0].transform;
        }

        //ついでにピボットの位置を再計算
        // pivotX
        float offX = 0f;
        {
            // Center leaves that axis unshifted, keeping the current origin rather than the
            // midpoint between extremes.
            if (pivotX == PivotX.Center)
            {
                offX = 0f;
            }
            else if (pivotX == PivotX.Left)
            {
                offX = left.localPosition.x;
            }
            else if (pivotX == PivotX.Right)
            {
                offX = right.localPosition.x;
            }
        }

        // pivotY
        float offY = 0f;
        {
            if (pivotY == PivotY.Center)
            {
                offY = 0f;
            }
            else if (pivotY == PivotY.Down)
            {
                offY = down.localPosition.y;
            }
            else if (pivotY == PivotY.Up)
            {
                offY = up.localPosition.y;
            }
        }

        // pivotZ
        float offZ = 0f;
        {
            if (pivotZ == PivotZ.Center)
            {
                offZ = 0f;
            }
            else if (pivotZ == PivotZ.Back)
            {
                offZ = back.localPosition.z;
            }
            else if (pivotZ == PivotZ.Forward)
            {
                offZ = forward.localPosition.z;
            }
        }

        // Children at x -3, 1 and 5 with PivotX.Left give offX -3, moving them to 0, 4 and 8 so
        // the leftmost child sits on the origin.
        offset = new Vector3(offX, offY, offZ);

        //全ての座標を動かす
        foreach (var child in children)
        {
            child.transform.localPosition -= offset;
        }
    }

    public void ResetChildrenOffset()
	{
        List<Transform> children = new List<Transform>();

        for (int i = 0; i < transform.childCount; ++i)
        {
            children.Add(transform.GetChild(i));
        }
		
        //全ての座標を動かす
		if(offset != Vector3.zero)
		{
	        foreach (var child in children)
	        {
	            child.transform.localPosition += offset;
	        }
		}
        offset = Vector3.zero;
		
	}

	[ContextMenu("Reset Pivot")]
	public void ResetPivot()
	{
		ResetChildrenOffset();
		
		pivotX = PivotX.Center;
		pivotY = PivotY.Center;
		pivotZ = PivotZ.Center;
		// Clearing the references lets the next SetPivotByChildren pick the extremes again.
		left	= null;
		right	= null;
		down	= null;
		up		= null;
		back	= null;
		forward = null;
		
	}
}
