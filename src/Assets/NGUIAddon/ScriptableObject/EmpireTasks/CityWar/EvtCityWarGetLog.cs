/*
 * Requests one city's battle log through union.getCityBattle, sending the time of the last cached
 * entry, or 0 when there is none. The response always empties or creates the city's log list
 * first. On success it decodes each entry, sorts the list and notifies the city's manager through
 * OnLogReceived. Code -1 also notifies the manager, with the list now empty. Other codes, or a
 * missing battle array, push a tip instead.
 */
using CustomPlugins;
using System.Collections;
using System.Collections.Generic;

namespace ValvaTix
{
	public class EvtCityWarGetLog : CommonWWWEvent
	{
		private CWCity mCity = null;

		public EvtCityWarGetLog(CWCity city)
			: base("union.getCityBattle")
		{
			mCity = city;
			AddData("city_id", city.m_Data.mCityId);
			List<CWCityData.CWLog> source = city.m_Data.mLogs;
			if (null != source && source.Count > 0)
				AddData("time", source[source.Count - 1].mTime);
			else
				AddData("time", 0);
		}

		protected override void response(int code)
		{
			CWCityData cityData = mCity.m_Data;
			if (null == cityData.mLogs)
				cityData.mLogs = new List<CWCityData.CWLog>();
			else cityData.mLogs.Clear();

			switch (code)
			{
				case WWWManager.NO_ERROR:
					ArrayList array = GetArrayList("battle");
					if (null != array)
					{
						foreach (object obj in array)
						{
							ArrayList data = Json.Decode(obj as string) as ArrayList;
							// Each entry is a JSON string that decodes to an array with the fields
							// type, player id, player name, empire name, banner, defense and time;
							// entries with fewer than seven fields are skipped.
							if (data.Count < 7) continue;
							CWCityData.CWLog log = new CWCityData.CWLog();
							log.mType = (CWCityData.CWLog.Type)WWWMessage.GetInteger(data[0]);
							log.mPlayer = new CWCityData.CWPlayer();
							log.mPlayer.mId = WWWMessage.GetString(data[1]);
							log.mPlayer.mName = WWWMessage.GetString(data[2]);
							string empireName = WWWMessage.GetString(data[3]);
							string strBanner = WWWMessage.GetString(data[4]);
							// Only when both strings are empty does mEmpire stay null; otherwise
							// an empire is built, with its banner parsed from the banner string.
							if (string.IsNullOrEmpty(empireName) && string.IsNullOrEmpty(strBanner))
							{
								log.mEmpire = null;
							}
							else
							{
								log.mEmpire = new CWCityData.CWEmpire();
								log.mEmpire.mName = empireName;
								log.mEmpire.mBanner = int.Parse(strBanner);
							}
							log.mDefense = WWWMessage.GetInteger(data[5]);
							log.mTime = WWWMessage.GetLongInteger(data[6]);
							cityData.mLogs.Add(log);
						}
						cityData.mLogs.Sort();
						mCity.mManager.OnLogReceived(mCity);
					}
					else
					{
						EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_ERR_TAXNOTHING);
					}
					break;
				case -1:
					mCity.mManager.OnLogReceived(mCity);
					break;
				default:
					EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_ERR_TAXNOTHING);
					break;
			}
		}
	}
}
