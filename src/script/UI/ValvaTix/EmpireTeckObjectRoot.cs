/*
 * Fills the detail panel for one selected tech. It shows the name, description, current and next
 * level, bonus percentages, and the donation and medal costs of the next level against what the
 * union holds. Init loads the config and the player level first, and the three Check methods read
 * nLevel, so their results mean something only after Init. The level-up button is only greyed, not
 * disabled, when the player's job is below 3 or any check fails.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////

public class EmpireTeckObjectRoot : MonoBehaviour 
{
	//ObjectRootUI
	//info part
	public UISprite			teckLogo;
	public UILabelEx		teckName;
	public UILabelEx		teckLevel;
	public UILabelEx		teckDesp;
	public UILabelEx[]		teckDetail;

	public UILabelEx		curLevel;
	public UILabelEx		curLevelValue;
	public UILabelEx		nextLevel;
	public UILabelEx		nextLevelValue;

	public UILabelEx		curPep;
	public UILabelEx		needPep;
	public UILabelEx		curMedal;
	public UILabelEx		needMedal;

	public UISprite			btnLevelUp;
	
	public int 				level;
	public int 				nLevel;

	public EmpireTeckConfigData	mData;
	
	////////////////////////////////////////////////////////////////////////////
	// MonoBehavior implement
	////////////////////////////////////////////////////////////////////////////
    
	public void Init(EmpireTeckType type) 
	{
		mData = EmpireTeckAssets.Instance.GetEmpireTeckData(type);
		level = XCPlayerManager.instance.Player.GetEmpireSkillLevel(type);
		nLevel = level + 1;
		// With no config for the type, level and nLevel are still set, but the panel keeps its old
		// contents.
		if(mData != null)
		{
			teckLogo.spriteName = mData.teckName;
			teckLogo.MakePixelPerfect();
			teckName.text = COCLocalization.L.GetString("IET_"+mData.teckName);
			teckDesp.text = COCLocalization.L.GetString("IET_"+mData.teckName+"Desp");
			foreach(UILabelEx label in teckDetail)
			{
				label.text = COCLocalization.L.GetString("IET_"+mData.teckName+"Detail");
			}

			teckLevel.text = "Lv."+level.ToString();
			curLevel.text = "Lv."+level.ToString();
			nextLevel.text = "Lv."+nLevel.ToString();
			if(mData.teckType == EmpireTeckType.TeckShop)
			{
				curLevelValue.gameObject.SetActive(false);
				nextLevelValue.gameObject.SetActive(false);
			}
			else
			{
				curLevelValue.gameObject.SetActive(true);
				nextLevelValue.gameObject.SetActive(true);
				// Bonus values are fractions, multiplied by 100 and shown with a % sign. The shop
				// tech hides both values instead.
				curLevelValue.text = (mData.GetBonusPrecent(level)*100.0f) + "%";
				nextLevelValue.text = (mData.GetBonusPrecent(nLevel)*100.0f) + "%";
			}

			curPep.text = XCPlayerManager.instance.Player.GuildInfo.empireDonate.ToString();
			needPep.text = mData.GetNeedDonate(nLevel).ToString();
			curMedal.text = XCPlayerManager.instance.guildDetail.ForceMedalNum.ToString();
			needMedal.text = mData.GetNeedMedal(nLevel).ToString();

			// The button starts in colour and each failing condition greys it. Nothing turns it
			// back, so a single failure is enough.
			btnLevelUp.grayScale = 0.0f;
			if(XCPlayerManager.instance.Player.GuildInfo.Job<3)
			{
				btnLevelUp.grayScale = 1.0f;
			}
			if(mData.preTeck == EmpireTeckType.TeckNone)
			{
				if(!CheckTeckEmpireRank())
				{
					btnLevelUp.grayScale = 1.0f;
				}
			}
			else
			{
				if(!CheckPreTaskLevel())
				{
					btnLevelUp.grayScale = 1.0f;
				}
			}

			if(!CheckTeckResource())
			{
				btnLevelUp.grayScale = 1.0f;
			}
		}
	}

	public bool CheckTeckEmpireRank()
	{
		if(mData == null)
		{
			return false;
		}

		if(!XCPlayerManager.instance.Player.GuildInfo.HasGuild)
		{
			return false;
		}

		int needLevel = mData.GetNeedLevel(nLevel);
		if(XCPlayerManager.instance.Player.GuildInfo.Level < needLevel)
		{
			return false;
		}
		return true;
	}

	public bool CheckPreTaskLevel()
	{
		if(mData == null)
		{
			return false;
		}

		int needLevel = mData.GetNeedPreTeckLevel(nLevel);
		int preTeckLevel = XCPlayerManager.instance.Player.GetEmpireSkillLevel(mData.preTeck);
		if(preTeckLevel < needLevel)
		{
			return false;
		}
		return true;
	}

	public bool CheckTeckResource()
	{
		// Reads mData with no null check, so it needs Init to have found a config. Donation comes
		// from GuildInfo.empireDonate and medals from guildDetail.ForceMedalNum, the same values
		// the labels show.
		if(mData.GetNeedDonate(nLevel) > XCPlayerManager.instance.Player.GuildInfo.empireDonate)
		{
			return false;
		}

		if(mData.GetNeedMedal(nLevel) > XCPlayerManager.instance.guildDetail.ForceMedalNum)
		{
			return false;
		}
		return true;
	}
}
