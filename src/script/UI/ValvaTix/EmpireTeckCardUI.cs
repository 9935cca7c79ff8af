/*
 * Shows one tech in the list: its name, its icon, its current level from the player, and a tip
 * stating what the next level still needs. Init and TeckInfoUpdate both re-read the level and
 * recompute the tip. The arrow marks techs that depend on another tech, and a click passes the
 * type to EmpireAndRankUI to select it.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////

public class EmpireTeckCardUI : MonoBehaviour 
{
	public UILabelEx 			m_LblName;
	public UISprite				m_SprIcon;
	public UILabelEx 			m_LblLevel;
	public UISprite				m_SprSelect;
	public UILabelEx			m_LblNeedLevelTips;

	public EmpireTeckConfigData mData;

	public GameObject			sprArrow;

	private int level;
	/// <summary>
	/// The next level (level + 1), whose requirements drive the lock tip.
	/// </summary>
	private int nLevel;
	////////////////////////////////////////////////////////////////////////////
	// MonoBehavior implement
	////////////////////////////////////////////////////////////////////////////

	public void Init(EmpireTeckConfigData data)
	{
		mData = data;
		level = XCPlayerManager.instance.Player.GetEmpireSkillLevel(data.teckType);
		nLevel = level + 1;
		m_LblName.text	   = COCLocalization.L.GetString("IET_"+data.teckName);
		m_LblLevel.text    = "Lv."+level.ToString();
		m_SprIcon.spriteName = data.teckName;
		m_SprIcon.MakePixelPerfect();
		UpdateLevelLockStatus(nLevel);
		if(mData.preTeck == EmpireTeckType.TeckNone)
		{
			sprArrow.SetActive(false);
		}
		else
		{
			sprArrow.SetActive(true);
		}
	}

	public void SetSelect(bool isSelect)
	{
		m_SprSelect.gameObject.SetActive(isSelect);
	}

	public void TeckInfoUpdate()
	{
		level = XCPlayerManager.instance.Player.GetEmpireSkillLevel(mData.teckType);
		nLevel = level + 1;
		m_LblLevel.text    = "Lv."+level.ToString();
		UpdateLevelLockStatus(nLevel);
	}

	/// <summary>
	/// The parameter is the level to check, and callers pass nLevel rather than the current level.
	/// A tech without a prerequisite needs a union level; any other tech needs a minimum level of
	/// its prerequisite. Example: at Lv.2, the requirements of Lv.3 are tested.
	/// </summary>
	private void UpdateLevelLockStatus(int level)
	{
		if(mData.preTeck == EmpireTeckType.TeckNone)
		{
			int needLevel = mData.GetNeedLevel(level);
			if(XCPlayerManager.instance.Player.GuildInfo.Level >= needLevel)
			{
				m_LblNeedLevelTips.gameObject.SetActive(false);
			}
			else
			{
				m_LblNeedLevelTips.text = string.Format(COCLocalization.L.IET_NeedUnionLevel, needLevel);
				m_LblNeedLevelTips.gameObject.SetActive(true);
			}
		}
		else
		{
			int needPreLevel = mData.GetNeedPreTeckLevel(level);
			int preTeckLevel = XCPlayerManager.instance.Player.GetEmpireSkillLevel(mData.preTeck);
			// The prerequisite's config must exist, because its name is read even when the tip
			// ends up hidden.
			string preTeckName = COCLocalization.L.GetString("IET_"+EmpireTeckAssets.Instance.GetEmpireTeckData(mData.preTeck).teckName);
			if(preTeckLevel >= needPreLevel)
			{
				m_LblNeedLevelTips.gameObject.SetActive(false);
			}
			else
			{
				m_LblNeedLevelTips.text = string.Format(COCLocalization.L.IET_NeedPreTeckLevel, preTeckName, needPreLevel);
				m_LblNeedLevelTips.gameObject.SetActive(true);
			}
		}
	}

	////////////////////////////////////////////////////////////////////////////
	// UI Event
	////////////////////////////////////////////////////////////////////////////
	
	void OnClick()
	{
		EmpireAndRankUI.instance.SetSelectTeck(mData.teckType);
	}
}
