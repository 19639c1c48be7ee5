// Stand-in for HOTween's Core.Easing equations: the standard ease curves, each as
// f(time, start, change, duration, overshootOrAmplitude, period) going from start to start + change.
using System;

namespace Holoville.HOTween.Core.Easing
{
	public static class Linear
	{
		public static float EaseNone(float t, float b, float c, float d, float a, float p) { return c * t / d + b; }
	}

	public static class Sine
	{
		const float HalfPi = (float)(Math.PI / 2);
		public static float EaseIn(float t, float b, float c, float d, float a, float p) { return -c * (float)Math.Cos(t / d * HalfPi) + c + b; }
		public static float EaseOut(float t, float b, float c, float d, float a, float p) { return c * (float)Math.Sin(t / d * HalfPi) + b; }
		public static float EaseInOut(float t, float b, float c, float d, float a, float p) { return -c / 2 * ((float)Math.Cos(Math.PI * t / d) - 1) + b; }
	}

	public static class Quad
	{
		public static float EaseIn(float t, float b, float c, float d, float a, float p) { t /= d; return c * t * t + b; }
		public static float EaseOut(float t, float b, float c, float d, float a, float p) { t /= d; return -c * t * (t - 2) + b; }
		public static float EaseInOut(float t, float b, float c, float d, float a, float p)
		{
			t /= d / 2;
			if (t < 1) return c / 2 * t * t + b;
			t--;
			return -c / 2 * (t * (t - 2) - 1) + b;
		}
	}

	public static class Cubic
	{
		public static float EaseIn(float t, float b, float c, float d, float a, float p) { t /= d; return c * t * t * t + b; }
		public static float EaseOut(float t, float b, float c, float d, float a, float p) { t = t / d - 1; return c * (t * t * t + 1) + b; }
		public static float EaseInOut(float t, float b, float c, float d, float a, float p)
		{
			t /= d / 2;
			if (t < 1) return c / 2 * t * t * t + b;
			t -= 2;
			return c / 2 * (t * t * t + 2) + b;
		}
	}

	public static class Quart
	{
		public static float EaseIn(float t, float b, float c, float d, float a, float p) { t /= d; return c * t * t * t * t + b; }
		public static float EaseOut(float t, float b, float c, float d, float a, float p) { t = t / d - 1; return -c * (t * t * t * t - 1) + b; }
		public static float EaseInOut(float t, float b, float c, float d, float a, float p)
		{
			t /= d / 2;
			if (t < 1) return c / 2 * t * t * t * t + b;
			t -= 2;
			return -c / 2 * (t * t * t * t - 2) + b;
		}
	}

	public static class Quint
	{
		public static float EaseIn(float t, float b, float c, float d, float a, float p) { t /= d; return c * t * t * t * t * t + b; }
		public static float EaseOut(float t, float b, float c, float d, float a, float p) { t = t / d - 1; return c * (t * t * t * t * t + 1) + b; }
		public static float EaseInOut(float t, float b, float c, float d, float a, float p)
		{
			t /= d / 2;
			if (t < 1) return c / 2 * t * t * t * t * t + b;
			t -= 2;
			return c / 2 * (t * t * t * t * t + 2) + b;
		}
	}

	/// <summary>The fifth-power curve, as Quint.</summary>
	public static class Strong
	{
		public static float EaseIn(float t, float b, float c, float d, float a, float p) { return Quint.EaseIn(t, b, c, d, a, p); }
		public static float EaseOut(float t, float b, float c, float d, float a, float p) { return Quint.EaseOut(t, b, c, d, a, p); }
		public static float EaseInOut(float t, float b, float c, float d, float a, float p) { return Quint.EaseInOut(t, b, c, d, a, p); }
	}

	public static class Expo
	{
		public static float EaseIn(float t, float b, float c, float d, float a, float p)
		{
			return t == 0 ? b : c * (float)Math.Pow(2, 10 * (t / d - 1)) + b;
		}

		public static float EaseOut(float t, float b, float c, float d, float a, float p)
		{
			return t == d ? b + c : c * (1 - (float)Math.Pow(2, -10 * t / d)) + b;
		}

		public static float EaseInOut(float t, float b, float c, float d, float a, float p)
		{
			if (t == 0) return b;
			if (t == d) return b + c;
			t /= d / 2;
			if (t < 1) return c / 2 * (float)Math.Pow(2, 10 * (t - 1)) + b;
			t--;
			return c / 2 * (2 - (float)Math.Pow(2, -10 * t)) + b;
		}
	}

	public static class Circ
	{
		public static float EaseIn(float t, float b, float c, float d, float a, float p) { t /= d; return -c * ((float)Math.Sqrt(1 - t * t) - 1) + b; }
		public static float EaseOut(float t, float b, float c, float d, float a, float p) { t = t / d - 1; return c * (float)Math.Sqrt(1 - t * t) + b; }
		public static float EaseInOut(float t, float b, float c, float d, float a, float p)
		{
			t /= d / 2;
			if (t < 1) return -c / 2 * ((float)Math.Sqrt(1 - t * t) - 1) + b;
			t -= 2;
			return c / 2 * ((float)Math.Sqrt(1 - t * t) + 1) + b;
		}
	}

	/// <summary>The fifth argument is the overshoot.</summary>
	public static class Back
	{
		internal const float DefaultOvershoot = 1.70158f;

		public static float EaseIn(float t, float b, float c, float d, float s, float p) { t /= d; return c * t * t * ((s + 1) * t - s) + b; }
		public static float EaseOut(float t, float b, float c, float d, float s, float p) { t = t / d - 1; return c * (t * t * ((s + 1) * t + s) + 1) + b; }
		public static float EaseInOut(float t, float b, float c, float d, float s, float p)
		{
			s *= 1.525f;
			t /= d / 2;
			if (t < 1) return c / 2 * (t * t * ((s + 1) * t - s)) + b;
			t -= 2;
			return c / 2 * (t * t * ((s + 1) * t + s) + 2) + b;
		}
	}

	/// <summary>a is the amplitude and p the period; 0 takes the usual defaults.</summary>
	public static class Elastic
	{
		public static float EaseIn(float t, float b, float c, float d, float a, float p)
		{
			if (t == 0) return b;
			t /= d;
			if (t == 1) return b + c;
			if (p == 0) p = d * 0.3f;
			float s = Shift(ref a, c, p);
			t -= 1;
			return -(a * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t * d - s) * (2 * Math.PI) / p)) + b;
		}

		public static float EaseOut(float t, float b, float c, float d, float a, float p)
		{
			if (t == 0) return b;
			t /= d;
			if (t == 1) return b + c;
			if (p == 0) p = d * 0.3f;
			float s = Shift(ref a, c, p);
			return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * d - s) * (2 * Math.PI) / p) + c + b;
		}

		public static float EaseInOut(float t, float b, float c, float d, float a, float p)
		{
			if (t == 0) return b;
			t /= d / 2;
			if (t == 2) return b + c;
			if (p == 0) p = d * (0.3f * 1.5f);
			float s = Shift(ref a, c, p);
			t -= 1;
			if (t < 0) return -0.5f * (a * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t * d - s) * (2 * Math.PI) / p)) + b;
			return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * d - s) * (2 * Math.PI) / p) * 0.5f + c + b;
		}

		// The phase shift for the amplitude; an amplitude below the change becomes the change.
		static float Shift(ref float a, float c, float p)
		{
			if (a == 0 || a < Math.Abs(c))
			{
				a = c;
				return p / 4;
			}
			return p / (float)(2 * Math.PI) * (float)Math.Asin(c / a);
		}
	}

	public static class Bounce
	{
		public static float EaseOut(float t, float b, float c, float d, float a, float p)
		{
			t /= d;
			if (t < 1 / 2.75f) return c * (7.5625f * t * t) + b;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return c * (7.5625f * t * t + 0.75f) + b; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return c * (7.5625f * t * t + 0.9375f) + b; }
			t -= 2.625f / 2.75f;
			return c * (7.5625f * t * t + 0.984375f) + b;
		}

		public static float EaseIn(float t, float b, float c, float d, float a, float p) { return c - EaseOut(d - t, 0, c, d, a, p) + b; }

		public static float EaseInOut(float t, float b, float c, float d, float a, float p)
		{
			if (t < d / 2) return EaseIn(t * 2, 0, c, d, a, p) * 0.5f + b;
			return EaseOut(t * 2 - d, 0, c, d, a, p) * 0.5f + c * 0.5f + b;
		}
	}
}
