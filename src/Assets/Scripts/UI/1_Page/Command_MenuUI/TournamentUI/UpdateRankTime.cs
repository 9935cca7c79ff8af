/*
 * Counts down to the next empire or player rank award on a label. It refreshes about once a second
 * from XCPlayerManager's award time and the server clock.
 */
using UnityEngine;

public class UpdateRankTime : MonoBehaviour
{
	public enum RankType
	{
		EmpireRank = 0,
		PlayerRank = 1,		
	};
	
	public RankType			rankType;
	/// <summary>
	/// Taken from the same object in Start; if there is no UILabel, the timer does nothing.
	/// </summary>
	UILabel 				txtTime;
    private float time = 0.0f;

	void Start()
	{
		txtTime = gameObject.GetComponent<UILabel>();
	}
	void Update()
	{
        if (gameObject.activeSelf)
        {
            time += Time.deltaTime;
            if (time > 1.0f)
            {
                time = 0;
                if (txtTime != null)
                {
                    int nTime = -1;

                    if ((int)rankType == (int)(RankType.EmpireRank))
                    {
                        nTime = XCPlayerManager.instance.EmpireRankAwardTime;
                    }
                    else if (rankType == RankType.PlayerRank)
                    {
                        nTime = XCPlayerManager.instance.PlayerRankAwardTime;
                    }

                    int nCurTime = System.Convert.ToInt32(EFGlobal.ServerTimeStamp);

                    // -1 means no award time yet. Once the server time passes the award time, the
                    // game manager is asked to refresh it, every second until a new time arrives,
                    // and the label is left unchanged. Otherwise an award time of 1000 at server
                    // time 940 shows 60 seconds.
                    if (nTime == -1)
                    {
                        txtTime.text = COCLocalization.L.WM_EVENTNOTSTART;
                    }
                    else if (nCurTime > nTime)
                    {
                        EFGameManager.instance.NeedUpdateAwardTime();
                    }
                    else
                    {

                        txtTime.text = EFUtility.ConvertToString(nTime - nCurTime);
                    }
                }
            }
        }
    }
}
