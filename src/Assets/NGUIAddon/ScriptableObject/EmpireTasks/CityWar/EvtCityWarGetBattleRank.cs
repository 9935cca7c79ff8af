/*
 * Fetches an empire leaderboard for the current world's map, stores it in CityWarData, then calls
 * UpdateUI on mUI. The base class requests leaderboard.getCWBattle and fills mBattleRanks.
 * EvtCityWarGetOccupyRank reuses the same response loop, but its overrides of CreateData and
 * ParseUnion make it request leaderboard.getCWOccupy, fill mOccupyRanks with CWEmpireOccupyRank
 * entries, and read each entry's extra value. mUI has to be set before a successful response
 * arrives, because it is called without a null check.
 */
using System.Collections;

namespace ValvaTix
{
	public class EvtCityWarGetBattleRank : CommonWWWEvent
	{
		internal CWUIPopupRank mUI = null;

		public EvtCityWarGetBattleRank()
			: this("leaderboard.getCWBattle") { }

		public EvtCityWarGetBattleRank(string name)
			: base(name)
		{
			AddData("map", CityWarData.Instance.mCurrentWorld.mWorldId);
		}

		protected override void response(int code)
		{
			base.response(code);

			if (code != WWWManager.NO_ERROR) return;

			ArrayList array = GetArrayList("unions");

			int count = array.Count;
			CityWarData.CWEmpireBattleRank[] _data = CreateData(count);

			Hashtable item;
			for (int i = 0; i < count; ++i)
			{
				// Entries that are not Hashtables are skipped and their slot stays null; e.g.
				// three entries with one bad entry give a length-3 array with one null.
				if ((item = array[i] as Hashtable) != null)
				{
					_data[i] = ParseUnion(item);
				}
			}

			mUI.UpdateUI();
		}

		protected virtual CityWarData.CWEmpireBattleRank[] CreateData(int count)
		{
			// The new array is stored in CityWarData before it is returned, so the loop fills the
			// stored ranks directly.
			return (CityWarData.Instance.mBattleRanks = new CityWarData.CWEmpireBattleRank[count]);
		}

		protected void _InternalParseUnion(Hashtable htUnion, CityWarData.CWEmpireBattleRank data)
		{
			data.mName = WWWMessage.GetString(htUnion["name"]);
			data.mLevel = WWWMessage.GetIntegerOrDefault(htUnion, "level", 0);
			// Missing fields fall back to defaults: banner 1, level and score 0.
			data.mBanner = WWWMessage.GetIntegerOrDefault(htUnion, "flag", 1);
			data.mScore = WWWMessage.GetIntegerOrDefault(htUnion, "score", 0);
		}

		protected virtual CityWarData.CWEmpireBattleRank ParseUnion(Hashtable htUnion)
		{
			CityWarData.CWEmpireBattleRank data = new CityWarData.CWEmpireBattleRank();
			_InternalParseUnion(htUnion, data);
			return data;
		}
	}

	public class EvtCityWarGetOccupyRank : EvtCityWarGetBattleRank
	{
		public EvtCityWarGetOccupyRank()
			: base("leaderboard.getCWOccupy") { }

		protected override CityWarData.CWEmpireBattleRank[] CreateData(int count)
		{
			return (CityWarData.Instance.mOccupyRanks = new CityWarData.CWEmpireOccupyRank[count]);
		}

		protected override CityWarData.CWEmpireBattleRank ParseUnion(Hashtable htUnion)
		{
			CityWarData.CWEmpireOccupyRank data = new CityWarData.CWEmpireOccupyRank();
			_InternalParseUnion(htUnion, data);
			data.mExtra = WWWMessage.GetIntegerOrDefault(htUnion, "extra", 0);
			return data;
		}
	}
}
