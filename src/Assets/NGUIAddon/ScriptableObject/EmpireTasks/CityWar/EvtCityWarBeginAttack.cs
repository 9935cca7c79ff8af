/*
 * Starts a city attack by sending union.attackCity with the target city id and the chosen path
 * ids. On success it stores the defender uid and the city's current life on XCPlayerManager, calls
 * OnMapBattleClick, and gives up the player's previously occupied city, which becomes an NPC city
 * with an empty owner name. Each listed error code pushes its own localized tip, and any other
 * code pushes the generic one. The processing mask is hidden after every code.
 */
using System.Collections;

namespace ValvaTix
{
	public class EvtCityWarBeginAttack : CommonWWWEvent
	{
		public EvtCityWarBeginAttack(CWCityData cityData, int[] path)
			: base( "union.attackCity")
		{
			AddData("city_id", cityData.mCityId);
			// Wraps the path array in an ArrayList that holds the same ids in the same order, e.g.
			// {3, 7, 9} is sent as a three-item list.
			AddData("path_ids", new ArrayList(path));
		}

		protected override void response(int code)
		{
			switch (code)
			{
				case WWWManager.NO_ERROR:
					XCPlayerManager.instance.Opponent.GUID = GetString("hold_uid");
					XCPlayerManager.instance.CityBattleHP = GetInteger("curr_life");
					EFGameManager.instance.OnMapBattleClick();
					CWPlayerData pData = CityWarData.Instance.mPlayerData;
					CWCityData occupiedCityData = pData.mOccupiedCity;
					// The occupied city reference can be null while only its id is known; a
					// positive id is then looked up through CityWarData.GetCityData before the
					// city is released.
					if (null == occupiedCityData && pData.mOccupiedCityId > 0)
						CityWarData.GetCityData(pData.mOccupiedCityId, out occupiedCityData);
					if (null != occupiedCityData)
					{
						pData.mOccupiedCity = null;
						occupiedCityData.mOwner.mName = string.Empty;
						occupiedCityData.mIsNPC = true;
					}
					// Runs whether or not a city object was found, so a successful attack always
					// leaves the occupied id at -1.
					pData.mOccupiedCityId = -1;
					pData.mLastAttackTime = EFGlobal.ServerTimeStamp;
					break;
				case WWWManager.ERROR_CW_Invalid_City:
					EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_CB_Error01);
					break;
				case WWWManager.ERROR_CW_InvalidPath:
					EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_CB_Error02);
					break;
				case WWWManager.ERROR_CW_WrongTime:
					EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.MSG_CB_Error03, string.Empty));
					break;
				case WWWManager.ERROR_CW_NoEmpireInfo:
					EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_CB_Error04);
					break;
				case WWWManager.ERROR_CW_LessArmy:
					EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_CB_Error05);
					break;
				case WWWManager.ERROR_CW_UnknownError:
					EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_CB_Error06);
					break;
				case WWWManager.ERROR_CW_InProtect:
					EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_CB_Error14);
					break;
                case WWWManager.ERROR_CW_UnknownPlayer:
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_CB_Error13);
                    break;
				default:
					EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_CB_ErrorD);
					break;
			}
			ProcessingMask.Hide();
		}
	}
}
