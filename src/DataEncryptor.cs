/*
 * The save data's encoding: AES-256 (CBC, PKCS7 padding) with the key below; each blob is the
 * random IV (16 bytes) followed by the cipher text. Both calls give false, and an empty array,
 * when they fail (a null or damaged blob).
 */
using System;
using System.Security.Cryptography;

public static class DataEncryptor
{
	static readonly byte[] Key = {
		0x3a, 0x91, 0x5c, 0x0e, 0xd7, 0x62, 0xb4, 0x1f, 0x88, 0x2d, 0xe5, 0x70, 0x49, 0xc3, 0x06, 0xab,
		0x5e, 0xf2, 0x17, 0x9d, 0x64, 0x30, 0xca, 0x8b, 0x01, 0x7f, 0xe8, 0x53, 0xb6, 0x24, 0x9a, 0x4d,
	};

	const int IVSize = 16;

	public static bool Encrypt(byte[] data, out byte[] encrypted)
	{
		try {
			using (var aes = Aes.Create()) {
				aes.Key = Key;
				aes.GenerateIV();
				var cipher = aes.EncryptCbc(data, aes.IV);
				encrypted = new byte[IVSize + cipher.Length];
				Buffer.BlockCopy(aes.IV, 0, encrypted, 0, IVSize);
				Buffer.BlockCopy(cipher, 0, encrypted, IVSize, cipher.Length);
			}
			return true;
		}
		catch (Exception) {
			encrypted = new byte[0];
			return false;
		}
	}

	public static bool Decrypt(byte[] encrypted, out byte[] data)
	{
		try {
			using (var aes = Aes.Create()) {
				aes.Key = Key;
				var iv = new byte[IVSize];
				Buffer.BlockCopy(encrypted, 0, iv, 0, IVSize);
				data = aes.DecryptCbc(new ReadOnlySpan<byte>(encrypted, IVSize, encrypted.Length - IVSize), iv);
			}
			return true;
		}
		catch (Exception) {
			data = new byte[0];
			return false;
		}
	}
}
