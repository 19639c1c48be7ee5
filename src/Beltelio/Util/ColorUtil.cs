/*
 * Colour helpers.
 */
using System.Globalization;
using UnityEngine;

namespace Beltelio.Util
{
	public static class ColorUtil
	{
		/// <summary>
		/// "RRGGBB" or "RRGGBBAA", with or without a leading '#'; alpha is 1 when not given.
		/// </summary>
		public static Color HexToColor(string hex)
		{
			hex = hex.TrimStart('#');
			float r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
			float g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
			float b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
			float a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) / 255f : 1f;
			return new Color(r, g, b, a);
		}
	}
}
