/// <summary>
/// Fills one war log row with the player name, an optional empire name and banner, an icon for the
/// action type and the defense value.
/// </summary>
public class CWWarLog : UnityEngine.MonoBehaviour
{
	public UILabel m_PlayerName;

	public UILabel m_EmpireName;

	public UISprite m_EmpireBanner;

	public UISprite m_Type;

	public UILabel m_Defense;

	public void Init(CWCityData.CWLog log)
	{
		this.m_PlayerName.text = log.mPlayer.mName;
		if (log.mEmpire == null)
		{
			this.m_EmpireName.text = string.Empty;
			this.m_EmpireBanner.gameObject.SetActive(false);
		}
		else
		{
			this.m_EmpireName.text = log.mEmpire.mName;
			this.m_EmpireBanner.gameObject.SetActive(true);
			this.m_EmpireBanner.spriteName = "ES" + log.mEmpire.mBanner.ToString();
			this.m_EmpireBanner.MakePixelPerfect();
		}
		// Rows are reused, so a type not listed here keeps the icon from the previous log.
		switch (log.mType)
		{
		case CWCityData.CWLog.Type.Attack:
			this.m_Type.spriteName = "V2-Train";
			break;
		case CWCityData.CWLog.Type.Build:
			this.m_Type.spriteName = "V2-Hammer";
			break;
		case CWCityData.CWLog.Type.Occupy:
			this.m_Type.spriteName = "V2-Empire";
			break;
		}
		this.m_Type.MakePixelPerfect();
		this.m_Defense.text = log.mDefense.ToString();
	}
}
