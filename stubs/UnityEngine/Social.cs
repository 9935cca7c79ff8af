// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms.ILocalUser): the platform account's
// sign-in (Game Center). This machine has no platform account: the sign-in fails unless a test names one (Account).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string id { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		// the platform account a sign-in gets (null: none)
		public static string Account;

		static readonly LocalUser sLocalUser = new LocalUser();

		public static ILocalUser localUser
		{
			get { return sLocalUser; }
		}

		class LocalUser : ILocalUser
		{
			string m_Id = "";

			public string id
			{
				get { return m_Id; }
			}

			// the platform answers a frame later
			public void Authenticate(Action<bool> callback)
			{
				string account = Account;
				PlayerLoop.Delay(0f, delegate
				{
					m_Id = account ?? "";
					callback(account != null);
				});
			}
		}
	}
}
