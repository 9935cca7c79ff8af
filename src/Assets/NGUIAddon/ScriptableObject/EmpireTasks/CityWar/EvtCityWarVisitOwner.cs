/*
 * Asks union.getCityOwnerId for a city's owner and, on success with a non-empty uid, calls
 * BuildToFriend with it. In every other case, including a missing or empty uid, CloudFadeUI fades
 * out instead.
 */
using System.Collections;

namespace ValvaTix
{
	public class EvtCityWarVisitOwner : CommonWWWEvent
	{
		public EvtCityWarVisitOwner(int cityId)
			: base("union.getCityOwnerId")
		{
			AddData("city_id", cityId);
		}

		protected override void response(int code)
		{
			base.response(code);

			if (code == WWWManager.NO_ERROR)
			{
				Hashtable hData = RecvData;

				if (hData.ContainsKey("uid"))
				{
					string uid = hData["uid"] as string;
					if (!string.IsNullOrEmpty(uid))
					{
						BrareVioManager.instance.BuildToFriend(uid);
						return;
					}
				}
			}

			CloudFadeUI.instance.FadeOut();
		}
	}
}
