// Stand-in for UnityEngine.SystemInfo: a headless device (no graphics device) with a stable identifier per machine and user.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		static string sDeviceId;

		public static string graphicsDeviceVersion { get { return "Null Device"; } }
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (sDeviceId == null)
				{
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					sDeviceId = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return sDeviceId;
			}
		}
	}
}
