/*
 * Base class for game animations, with empty virtual SetUp and Play hooks. The overload taking
 * OnBaseGameAnimationComplete lets subclasses report when playback finishes.
 */
using UnityEngine;
using Beltelio.Scene;

public class BaseGameAnimation : BaseScript
{
	public delegate void OnBaseGameAnimationComplete();

	public virtual void SetUp(params object[] args)
	{

	}

    public virtual void Play(params object[] args)
    {

    }

    public virtual void Play(OnBaseGameAnimationComplete callback, params object[] args)
    {

    }
}
