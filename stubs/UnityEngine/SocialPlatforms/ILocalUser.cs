// Stand-in for UnityEngine.SocialPlatforms.ILocalUser: the signed-in (or not) player on this device.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
}
