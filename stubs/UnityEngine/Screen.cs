// Stand-in for Unity's Screen and SystemInfo (headless): a 1280x720 screen; the device is this machine.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public sealed class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		/// <summary>
		/// This stub always reports 320 dpi, whereas Unity reports the display's own density (0
		/// when it is unknown).
		/// </summary>
		public static float dpi { get { return 320f; } }
	}

	public sealed class SystemInfo
	{
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.FrameworkDescription; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceUniqueIdentifier
		{
			get
			{
				var hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}
}
