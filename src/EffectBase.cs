/*
 * Base class for effects, with empty virtual Play and Stop hooks.
 */
using UnityEngine;
using Beltelio.Scene;

public class EffectBase : BaseScript
{
	public virtual void Play()
	{
	}

	public virtual void Stop()
	{
	}
}
