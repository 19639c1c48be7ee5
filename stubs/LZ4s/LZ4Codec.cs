// Stand-in for the LZ4s codec namespace: LZ4 block compression, handed on to the lz4net package.
namespace LZ4s
{
	public static class LZ4Codec
	{
		public static byte[] Encode32(byte[] input, int inputOffset, int inputLength)
		{
			return LZ4.LZ4Codec.Encode(input, inputOffset, inputLength);
		}

		public static byte[] Decode32(byte[] input, int inputOffset, int inputLength, int outputLength)
		{
			return LZ4.LZ4Codec.Decode(input, inputOffset, inputLength, outputLength);
		}
	}
}
