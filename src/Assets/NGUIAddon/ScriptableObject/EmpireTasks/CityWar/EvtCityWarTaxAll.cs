/*
 * Requests the current world's city-war rewards and, on success, adds the returned event score,
 * refreshes gold and food when present, records the tax time and notifies the city-war UI.
 */
using UnityEngine;

namespace ValvaTix
{
	public class EvtCityWarTaxAll : CommonWWWEvent
	{
		public EvtCityWarTaxAll()
			: base("union.getCityRewards")
		{
			AddData("map", CityWarData.Instance.mCurrentWorld.mWorldId);
		}

		
		protected override void response(int code)
		{
			base.response(code);

			// Failed replies still reach the base handler first.
			if (code != WWWManager.NO_ERROR) return;

			int score = GetInteger("event_score");
			EmpireTaskExtraData.Instance.EventScore += score;
			if (RecvData.ContainsKey("gold"))
				XCPlayerManager.instance.Player.InitGold(GetInteger("gold"));
			if (RecvData.ContainsKey("oil"))
				XCPlayerManager.instance.Player.InitFood(GetInteger("oil"));
			CityWarData.Instance.mPlayerData.mLastTaxAllTime = EFGlobal.ServerTimeStamp;
			CWCityManager manager = BattleChooseUI.instance.m_CityWarRoot;
			manager.OnTaxedAll(score);

			// Only positive scores are logged; guildless players log as NONE.
			if (score > 0)
			{
				GuildInfoData guildInfo = XCPlayerManager.instance.Player.GuildInfo;
				FlurryManager.LogEvent(
					FlurryManager.EventType.CityWarReward,
					score.ToString(), "TaxAll",  guildInfo.HasGuild ? guildInfo.GuildID : "NONE");
			}
		}
	}
}
