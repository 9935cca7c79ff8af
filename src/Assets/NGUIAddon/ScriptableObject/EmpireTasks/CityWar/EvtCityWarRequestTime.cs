/*
 * Keeps CityWarData.mStatus in step with the union.getNextTime answer and calls the callback only
 * when the status actually changes. Construction sets the status to Require. The response maps
 * ERROR_CW_Invalid_City to War, ERROR_CW_NoAvaliableTime to Ready, and every other code, NO_ERROR
 * included, to Disabled. Only the War and Ready paths go on to read end_ts and season_end.
 */
using System;

namespace ValvaTix
{
	public class EvtCityWarRequestTime : CommonWWWEvent
	{
		private Action mCallback = null;

		public EvtCityWarRequestTime(Action callback)
			: base("union.getNextTime")
		{
			mCallback = callback;
			CityWarData cwData = CityWarData.Instance;
			if (cwData.mStatus != CityWarData.Status.Require)
			{
				cwData.mStatus = CityWarData.Status.Require;
				mCallback();
			}
		}

		protected override void response(int code)
		{
			CityWarData cwData = CityWarData.Instance;
			switch (code)
			{
				case WWWManager.ERROR_CW_Invalid_City:
					if (cwData.mStatus != CityWarData.Status.War)
					{
						cwData.mStatus = CityWarData.Status.War;
						mCallback();
					}
					break;
				case WWWManager.ERROR_CW_NoAvaliableTime:
					if (cwData.mStatus != CityWarData.Status.Ready)
					{
						cwData.mStatus = CityWarData.Status.Ready;
						mCallback();
					}
					break;
				default:
					if (cwData.mStatus != CityWarData.Status.Disabled)
					{
						cwData.mStatus = CityWarData.Status.Disabled;
						mCallback();
					}
					return;
			}
			cwData.mCurrentEndTime = GetLongInteger("end_ts");
			cwData.mSeasonEndTime = GetLongInteger("season_end");
		}
	}
}
