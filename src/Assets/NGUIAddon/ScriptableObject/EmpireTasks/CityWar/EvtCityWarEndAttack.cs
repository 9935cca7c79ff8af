/*
 * Reports a finished attack with its score and stars through union.endAttack and, on success,
 * applies the result to the CWCityData given to the constructor. It passes the event score and
 * hold flag to CityResultUI.AfterInit, updates the city's defense and shield end time, and clears
 * the attacker name. When the city is held, the player becomes its owner, the player's guild
 * becomes its empire (or the empire is dropped if there is no guild), and CityWarData records the
 * city as occupied. Any other code changes nothing.
 */
namespace ValvaTix
{
	public class EvtCityWarEndAttack : CommonWWWEvent
	{
		private CWCityData mCityData = null;

		public EvtCityWarEndAttack(CWCityData cityData, int score, int star)
			: base("union.endAttack")
		{
			mCityData = cityData;
			AddData("city_id", cityData.mCityId);
			AddData("score", score);
			AddData("star", star);
		}

		protected override void response(int code)
		{
			switch (code)
			{
				case WWWManager.NO_ERROR:
					int eventScore = GetInteger("event_score");
					int currLife = GetInteger("curr_life");
					long shieldEndTime = GetLongInteger("shield_end_ts");
					// Only the exact value 1 counts as held; 0 or any other value leaves ownership
					// as it was.
					bool isHolded = GetInteger("hold_flag") == 1;
					CityResultUI.instance.AfterInit(eventScore, isHolded);
					mCityData.mDefense = currLife;
					mCityData.mProtectedEndTime = shieldEndTime;
					if (null != mCityData.mAttacker)
						mCityData.mAttacker.mName = null;
					PlayerData player = XCPlayerManager.instance.Player;
					GuildInfoData guild = player.GuildInfo;
					if (isHolded)
					{
						mCityData.mOwner.mName = player.GetNickName();
						mCityData.mOwner.mTownCenterLevel = EFCamera.instance.buildSceneManager.townCenter.level;
						if (guild.HasGuild)
						{
							if (null == mCityData.mEmpire) mCityData.mEmpire = new CWCityData.CWEmpire();
							mCityData.mEmpire.mId = guild.GuildID;
							mCityData.mEmpire.mName = guild.GuildName;
							mCityData.mEmpire.mBanner = guild.BannerId;
						}
						else if (null != mCityData.mEmpire)
						{
							mCityData.mEmpire = null;
						}
						mCityData.mIsNPC = false;

						CWPlayerData pData = CityWarData.Instance.mPlayerData;
						pData.mOccupiedCityId = mCityData.mCityId;
						pData.mOccupiedCity = mCityData;
					}

					if (eventScore > 0)
					{
						FlurryManager.LogEvent(
							FlurryManager.EventType.CityWarReward,
							eventScore.ToString(), "Attack", guild.HasGuild ? guild.GuildID : "NONE");
					}
					break;
			}
		}
	}
}
