/*
 * Clip events switch child effect roots on and off. SetUp hides every root. Each
 * OnChildEffectAnimationEvent picks a root by index and shows or hides it, fading its UIPanel
 * alpha with HOTween when the root has a panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class ChildEffectGameAnimation : SpeedScaleAnimation
{
	[SerializeField]
	List<GameObject> _childEffectRoot;

	public override void SetUp(params object[] args)
	{
        foreach(var root in _childEffectRoot)
        {
            root.gameObject.SetActive(false);
        }

		base.SetUp(args);
	}

	public void OnChildEffectAnimationEvent(AnimationEvent e)
	{
		// intParameter selects the root. A stringParameter containing Active means show; anything
		// else means hide. floatParameter is the fade time in seconds. Example: 1, Active, 0.5
		// activates root 1 and fades its panel from 0 to 1 over half a second.
		if (e.intParameter < _childEffectRoot.Count)
		{
			var root = _childEffectRoot[e.intParameter];
			if (root != null)
			{
				var ep = root.GetComponent<UIPanel>();

				float targetVal = 0f;
				if (e.stringParameter.IndexOf("Active") >= 0)
				{
					targetVal = 1.0f;
					if (ep != null)
					{
						ep.alpha = 0;
					}
				}

				if (ep)
				{
					// フェードの場合
					root.SetActive(true);
					HOTween.To(ep, e.floatParameter, new TweenParms()
					           .Prop("alpha", targetVal)
					           .Ease(EaseType.EaseInOutSine)
					           .OnComplete(()=>{
						// During a hide fade the root stays active, and it is deactivated only
						// when the tween completes.
						root.SetActive(targetVal == 1.0f);
					}));
				}
				else
				{
					// フェードしない場合
					root.SetActive(targetVal == 1.0f);
				}
			}
		}
	}
}
