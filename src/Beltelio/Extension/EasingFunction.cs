/*
 * Extension methods on HOTween's EaseType that turn an ease type, elapsed time, start value,
 * change and duration into one eased value. Callers write easeType.Ease(t, start, change,
 * duration) and need no tween object. The short overload only supplies the default overshoot and
 * period to the long one. The long overload picks HOTween's Penner-style easing function for the
 * requested type with a switch. Any type not listed falls back to linear.
 */
using UnityEngine;
using Holoville.HOTween;
using Core = Holoville.HOTween.Core;

namespace Beltelio.Extension
{
	/// <summary>
	/// Stateless, so any thread or call order gives the same output for the same arguments.
	/// </summary>
	public static class EasingFunction
	{
		// With HOTween's default overshoot (1.70158) and period (0).
		public static float Ease(this EaseType easeType, float time, float startValue, float changeValue, float duration)
		{
			// The call binds to the six-argument overload below because an extra argument is
			// passed.
			return Ease(easeType, time, startValue, changeValue, duration, 1.70158f, 0);
		}

		/// <summary>
		/// The arguments follow HOTween's easing order: time elapsed, start value, total change
		/// added at the end, total duration, then overshoot and period. Time and duration should
		/// share a unit. Duration is a float divisor in these curves, so a zero duration does not
		/// throw but can give a non-finite result.
		/// </summary>
		public static float Ease(this EaseType easeType, float time, float startValue, float changeValue, float duration, float overShoot, float period)
		{
	    	// Each family gets all six arguments, so every call has the same shape. A family that
	    	// has no use for overshoot or period simply receives them.
	    	switch ( easeType )
			{
	            // Back curves go past the target before they settle. The overshoot argument sets
	            // how far.
	            case EaseType.EaseInBack:
	            {
	                return Core.Easing.Back.EaseIn(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseOutBack:
	            {
	                return Core.Easing.Back.EaseOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInOutBack:
	            {
	                return Core.Easing.Back.EaseInOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            // Bounce curves are grouped by In, Out and InOut, as every family below is.
	            case EaseType.EaseInBounce:
	            {
	                return Core.Easing.Bounce.EaseIn(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseOutBounce:
	            {
	                return Core.Easing.Bounce.EaseOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInOutBounce:
	            {
	                return Core.Easing.Bounce.EaseInOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInCirc:
	            {
	                return Core.Easing.Circ.EaseIn(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseOutCirc:
	            {
	                return Core.Easing.Circ.EaseOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInOutCirc:
	            {
	                return Core.Easing.Circ.EaseInOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInCubic:
	            {
	                return Core.Easing.Cubic.EaseIn(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseOutCubic:
	            {
	                return Core.Easing.Cubic.EaseOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInOutCubic:
	            {
	                return Core.Easing.Cubic.EaseInOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            // Elastic curves use period for their oscillation. A period of 0, as the short
	            // overload passes, leaves HOTween's elastic code to pick its own period from the
	            // duration.
	            case EaseType.EaseInElastic:
	            {
	                return Core.Easing.Elastic.EaseIn(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseOutElastic:
	            {
	                return Core.Easing.Elastic.EaseOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInOutElastic:
	            {
	                return Core.Easing.Elastic.EaseInOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInExpo:
	            {
	                return Core.Easing.Expo.EaseIn(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseOutExpo:
	            {
	                return Core.Easing.Expo.EaseOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInOutExpo:
	            {
	                return Core.Easing.Expo.EaseInOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            // Linear gives start plus change times time over duration. For example, time 0.5,
	            // start 0, change 10 and duration 1 give 5.
	            case EaseType.Linear:
	            {
	                return Core.Easing.Linear.EaseNone(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInQuad:
	            {
	                return Core.Easing.Quad.EaseIn(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseOutQuad:
	            {
	                return Core.Easing.Quad.EaseOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInOutQuad:
	            {
	                return Core.Easing.Quad.EaseInOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInQuart:
	            {
	                return Core.Easing.Quart.EaseIn(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseOutQuart:
	            {
	                return Core.Easing.Quart.EaseOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInOutQuart:
	            {
	                return Core.Easing.Quart.EaseInOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInQuint:
	            {
	                return Core.Easing.Quint.EaseIn(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseOutQuint:
	            {
	                return Core.Easing.Quint.EaseOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInOutQuint:
	            {
	                return Core.Easing.Quint.EaseInOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInSine:
	            {
	                return Core.Easing.Sine.EaseIn(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseOutSine:
	            {
	                return Core.Easing.Sine.EaseOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInOutSine:
	            {
	                return Core.Easing.Sine.EaseInOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            // The fully qualified Holoville.HOTween.Core.Easing is the same namespace that the
	            // Core alias names, so these calls behave like the ones above.
	            case EaseType.EaseInStrong:
	            {
	                return Holoville.HOTween.Core.Easing.Strong.EaseIn(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseOutStrong:
	            {
	                return Holoville.HOTween.Core.Easing.Strong.EaseOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            case EaseType.EaseInOutStrong:
	            {
	                return Holoville.HOTween.Core.Easing.Strong.EaseInOut(time, startValue, changeValue, duration, overShoot, period);
	            }
	            // Any ease type without a case here, including enum values added later, is eased
	            // linearly instead of failing.
	            default:
	            {
	                return Core.Easing.Linear.EaseNone(time, startValue, changeValue, duration, overShoot, period);
	            }
			}
		}
	}
}
