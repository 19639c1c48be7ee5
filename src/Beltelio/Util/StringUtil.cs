/*
 * String helpers: random alphanumeric codes from a cryptographic generator, Base64 of encoded
 * text, per-character XOR with a mask, camel-case to snake-case conversion, LZ4 compression with a
 * 4-byte length header, and splitting into fixed-length chunks. TextToCompressedData and
 * CompressedDataToText are a matched pair. Both mask the stored length with the same ceedKey, so
 * changing it in only one of them breaks reading data written by the other.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Linq;

namespace Beltelio.Util
{
	/// <summary>
	/// 文字列をあつかうUtilクラス
	/// </summary>
	public static class StringUtil
	{
		// 使用文字（アルファベット）
		private static char[] C =
			"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789"
				.ToCharArray();

		// 使用文字数
		private static int CLength = C.Length;

		// ランダムジェネレータ
		static RandomNumberGenerator r = RandomNumberGenerator.Create();

		/// <summary>
		/// アルファベット＋数字の文字列をランダムで生成
		/// </summary>
		/// <param name="n">文字数</param>
		/// <returns>ランダム文字列</returns>
		public static string GenerateRandom(int n)
		{
			var sb = new StringBuilder();
			var buffer = new byte[1];

			for (int i = 0; i < n; ++i)
			{
				// Bytes at or above the largest multiple of CLength are drawn again, so every
				// character is equally likely. With 62 characters, 256 % 62 is 8, so bytes 248 to
				// 255 are rejected and bytes 0 to 247 map onto each character exactly four times.
				// An n of zero or less gives an empty string.
				do
				{
					r.GetBytes(buffer);
				} while (buffer[0] >= 256 - 256 % CLength);
				sb.Append(C[buffer[0] % CLength]);
			}

			return sb.ToString();
		}

		/// <summary>
		/// utf-8で文字列をBase64エンコードする
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string EncodeBase64(string str)
		{
			return StringUtil.EncodeBase64(str, Encoding.GetEncoding("utf-8"));
		}

		/// <summary>
		/// Base64でエンコードする
		/// </summary>
		/// <param name="str"></param>
		/// <param name="e"></param>
		/// <returns></returns>
		public static string EncodeBase64(string str, Encoding e)
		{
			return System.Convert.ToBase64String(e.GetBytes(str));
		}

		/// <summary>
		/// 文字列を指定の文字でXOR演算する
		/// </summary>
		/// <param name="data"></param>
		/// <param name="mask"></param>
		/// <returns></returns>
		public static string XOR(string data, string mask)
		{
			char[] ca1 = data.ToCharArray();
			char[] ca2 = mask.ToCharArray();
			
			int i;
			int size1 = ca1.Length;
			int size2 = ca2.Length;
			int c1, c2;
			
			List<char> encodeBinary = new List<char>();
			
			for (i = 0; i < size1; i++) {
				c1 = ca1[i];
				// Characters past the end of the mask are XORed with 0 and pass through unchanged.
				// Mask characters past the end of data are ignored, so the result always has
				// data's length. Applying the same mask twice returns the input.
				c2 = (i < size2) ? ca2[i] : 0;
				encodeBinary.Add((char)(c1 ^ c2));
			}
			
			return new string(encodeBinary.ToArray());
		}

		/// <summary>
		/// キャメル記法をスネーク記法に変換
		/// 例) HelloWorld →　hello_world
		/// </summary>
		/// <param name="camelStr"></param>
		/// <returns></returns>
		public static string CamelToSnake(string camelStr)
		{
			// Example: getHTTPResponse. The first H follows lowercase t, giving _h. T, T and P
			// follow an uppercase letter with an uppercase letter next, so they get no underscore.
			// R follows P and precedes e, giving _r. The result is get_http_response. Digits never
			// trigger an underscore, so my2Value gives my2value.
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < camelStr.Length; ++i)
			{
				char c = camelStr[i];
				if (Char.IsUpper(c))		//大文字
				{
					c = Char.ToLower(c);	// 小文字に変換

					// 直前の文字列が小文字だった場合
					bool isPreLower = (i > 0 && Char.IsLower(camelStr[i - 1]));
					
					// 直前の文字列が大文字かつ
					// 次の文字列が小文字かつ
					// 並び替え文字 _ にしていない大文字
					// 省略した場合は
					//  HTMLParserCheck を
					//  h_t_m_l_parser_check ではなく
					//  html_parser_check に
					//  変換できる
					bool isPreUpperAndNextLower =
						i > 0 && Char.IsUpper(camelStr[i - 1]) &&
							i < camelStr.Length - 1 && Char.IsLower(camelStr[i + 1]);
					
					// 条件に合致していた場合
					if (isPreLower || isPreUpperAndNextLower)
					{
						//並び替え文字 _ 付与
						sb.Append('_');
					}
				}

				// 文字を追加
				sb.Append(c);
			}

			return sb.ToString();
		}

		/// <summary>
		/// 文字列を圧縮データに
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static byte[] TextToCompressedData(string text)
		{
			// テキストをバイトにする
			var data = Encoding.UTF8.GetBytes (text);

			// The output is 4 bytes holding the original byte count XORed with ceedKey, in
			// BitConverter's platform byte order, followed by the LZ4 block. CompressedDataToText
			// undoes the mask with the same constant to size its output buffer.
			int ceedKey = 1560562149;

			// 元のデータのバイト数
			var byteSize = BitConverter.GetBytes (data.Length ^ ceedKey);
			
			// データを圧縮する
			var compressed = LZ4ps.LZ4Codec.Encode32(data, 0, data.Length);
			
			// 圧縮データを作る
			var compressedData = new byte[byteSize.Length + compressed.Length];
			byteSize.CopyTo(compressedData, 0);
			compressed.CopyTo(compressedData, byteSize.Length);
			
			return compressedData;
		}

		/// <summary>
		/// 圧縮データを文字列に
		/// </summary>
		/// <param name="compressedData"></param>
		/// <returns></returns>
		public static string CompressedDataToText (byte[] compressedData)
		{
			// 圧縮データから展開できるバイトサイズを得る
			int ceedKey = 1560562149;
			// Recovers the decompressed size that Decode32 needs. Input shorter than four bytes
			// makes BitConverter throw.
			var byteSize = BitConverter.ToInt32 (compressedData, 0) ^ ceedKey;
			
			// 解凍した結果得られるバイト列
			var data = LZ4ps.LZ4Codec.Decode32(compressedData, 4, compressedData.Length - 4, byteSize);
			
			// バイト列から文字列に変換する
			return Encoding.UTF8.GetString(data);
		}

		/// <summary>
		/// 文字列を指定の文字数ごとに区切る
		/// </summary>
		/// <param name="str">区切る対象の文字列</param>
		/// <param name="length">何文字ごとに区切るか</param>
		/// <returns>区切られた文字列のリスト</returns>
		public static List<string> SplitWithLength(string str, int length)
		{
			List<string> result = new List<string>();
			// Example: a 10-character string with length 4 gives chunks of 4, 4 and 2. An empty
			// string gives an empty list.
			for (int i = 0; i * length < str.Length; ++i)
			{
				result.Add(str.Substring(i * length, Math.Min(length, str.Length - i * length)));
			}
			return result;
		}
	}
}
