/// <summary>
/// Fills one row of the empire ranking list with rank, a medal for the top three, banner, level and
/// name. In extra mode it adds the occupied city's name, a shield icon and a formatted score;
/// otherwise it shows a plain score with a train icon.
/// </summary>
public class CWEmpireRankCard : UnityEngine.MonoBehaviour
{
	public UISprite m_Background;

	public UISprite m_Medal;

	public UILabel m_Rank;

	public UISprite m_Banner;

	public UILabel m_Level;

	public UILabel m_EName;

	public UILabel m_Extra;

	public UISprite m_Type;

	public UILabel m_Score;

	private void _InternalInit(CityWarData.CWEmpireBattleRank battleData, int rank)
	{
		// Only odd ranks show the background, which gives striped rows.
		this.m_Background.gameObject.SetActive(rank % 2 != 0);
		this.m_Medal.gameObject.SetActive(rank <= 3);
		string text = rank.ToString();
		if (rank <= 3)
		{
			Utility.SetSpriteNameMaxSize(this.m_Medal, "V2-IconMedal" + text, 27f, false);
		}
		this.m_Rank.text = text;
		Utility.SetSpriteNameMaxSize(this.m_Banner, "ES" + battleData.mBanner, 38f, false);
		this.m_Level.text = battleData.mLevel.ToString();
		this.m_EName.text = battleData.mName;
	}

	public void Init(CityWarData.CWEmpireBattleRank battleData, int rank, bool extra)
	{
		if (battleData == null)
		{
			// A null entry leaves the row as it was.
			return;
		}
		this._InternalInit(battleData, rank);
		if (extra)
		{
			CWCityData cWCityData;
			// Extra rows must hold CWEmpireOccupyRank data or the cast throws; an unknown city id
			// shows the unknown label.
			this.m_Extra.text = ((!CityWarData.GetCityData(((CityWarData.CWEmpireOccupyRank)battleData).mExtra, out cWCityData)) ? COCLocalization.L.CW_Unknow : cWCityData.Name);
			// Places the city name just right of the empire name. For example, a name at x 10 with
			// relative width 4 gives 10 + 100 + 3 = 113.
			float num = this.m_EName.cachedTransform.localPosition.x + (float)this.m_EName.relativeSize.x * 25f + 3f;
			this.m_Extra.cachedTransform.localPosition = new UnityEngine.Vector3(num, -6f, -10f);
			Utility.SetSpriteNameMaxSize(this.m_Type, "V2-Shield", 38f, false);
			this.m_Score.text = EFUtility.ConvertToString(battleData.mScore);
		}
		else
		{
			this.m_Extra.text = string.Empty;
			Utility.SetSpriteNameMaxSize(this.m_Type, "V2-Train", 38f, false);
			this.m_Score.text = battleData.mScore.ToString();
		}
	}
}
