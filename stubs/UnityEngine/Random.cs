// Stand-in for Unity's Random (headless): Range (int: max exclusive; float: max inclusive), value and seed.
namespace UnityEngine
{
	public static class Random
	{
		static int _seed = System.Guid.NewGuid().GetHashCode();
		static System.Random _rng = new System.Random(_seed);

		public static int seed
		{
			get { return _seed; }
			set { _seed = value; _rng = new System.Random(value); }
		}

		public static float value { get { return (float)(_rng.Next(0, 0x1000001) / (double)0x1000000); } }

		public static int Range(int min, int max)
		{
			return max > min ? _rng.Next(min, max) : min;
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}
}
