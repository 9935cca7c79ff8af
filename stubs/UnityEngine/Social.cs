// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms.ILocalUser): the platform account's
// sign-in (Game Center). This machine has no platform account: the sign-in fails unless a test names one (Account) or
// the setting UNITY_GAME_CENTER_ACCOUNT (an environment variable) does.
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
		// the platform account a sign-in gets (null: the setting's, if any)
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
				string account = Account ?? Environment.GetEnvironmentVariable("UNITY_GAME_CENTER_ACCOUNT");
				PlayerLoop.Delay(0f, delegate
				{
					m_Id = account ?? "";
					callback(!string.IsNullOrEmpty(account));
				});
			}
		}
	}
}
