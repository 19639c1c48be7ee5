// Stand-in for NGUI's UICenterOnChild (headless): springs the panel above it until the chosen child
// sits at the centre of the panel's view, then runs onFinished.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnFinished();

	public float springStrength = 8f;
	public OnFinished onFinished;

	UIPanel mPanel;
	Vector3 mTarget;
	bool mSpringing;

	// Centres on the active child nearest to the centre of the panel's view.
	public virtual void Recenter()
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel == null) return;

		Vector3 centre = panel.transform.TransformPoint(panel.clipOffset);
		Transform closest = null;
		float min = float.MaxValue;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeInHierarchy) continue;
			float dist = (child.position - centre).sqrMagnitude;
			if (dist < min)
			{
				min = dist;
				closest = child;
			}
		}
		if (closest != null) CenterOn(closest);
	}

	// Starts moving the panel (and its clip offset the other way) so target ends at the view's centre.
	public virtual void CenterOn(Transform target)
	{
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (mPanel == null) return;

		Vector3 offset = mPanel.transform.InverseTransformPoint(target.position) - (Vector3)mPanel.clipOffset;
		offset.z = 0f;
		mTarget = mPanel.transform.localPosition - offset;
		mSpringing = true;
	}

	protected virtual void Update()
	{
		if (!mSpringing) return;

		Transform t = mPanel.transform;
		Vector3 before = t.localPosition;
		Vector3 after = Vector3.Lerp(before, mTarget, 1f - Mathf.Exp(-springStrength * Time.deltaTime));
		bool done = (mTarget - after).sqrMagnitude < 0.01f;
		if (done) after = mTarget;

		t.localPosition = after;
		Vector3 moved = after - before;
		mPanel.clipOffset -= new Vector2(moved.x, moved.y);

		if (done)
		{
			mSpringing = false;
			if (onFinished != null) onFinished();
		}
	}
}
