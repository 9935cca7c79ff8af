/*
 * Fills one leaderboard row: base card data, guild banner and name, logo, rank with a top-three
 * medal, and a rise, fall or keep marker against the old rank. It then decides whether to show a
 * challenge button, a limit or same-guild notice, or neither, and adds discount text when a
 * challenge discount exists. The player's own row gets style 2 and no button. Pressing challenge
 * prices the attempt from the remaining count and any discount, asks for confirmation, and on yes
 * starts a challenge battle against this row's UID.
 */
using UnityEngine;
using EZProtocol;

public class PlayerTopCardUI : EmpireDetailCardUI
{
	public UILabel m_Rank;
	public GameObject m_RankRiseIcon;
	public UILabel m_RankRiseLabel;
	public GameObject m_RankFallIcon;
	public UILabel m_RankFallLabel;
	public GameObject m_RankKeepIcon;
	public Transform m_MenuIcon;
	public UILabelEx m_EmpireName;
	public UISprite m_Medal;
	public UISprite m_Logo;
	public GameObject m_ChallengeButton;
	public UILabelEx m_ChallengeMax;	//挑战次数上限或者联盟成员

	//Discount
	public UILabelEx m_DisTips;

	PlayerRankData mData;

	public void Init(EmpireAndRankUI root, PlayerRankData data, int index)
	{
		mData = data;
		int level = EFUtility.PlayerExp2Level(data.Exp);
		// The banner sprite name is "ES" plus the banner id, but only for guild members; otherwise
		// it is null.
		Init(data.NickName, data.GuildID == null ? null : "ES" + data.BannerId.ToString(), level, (int)data.ReputationPoint, root);
		LogoData.Instance.SetLogoDataIcon(m_Logo, data.LogoID);

		m_Rank.text = data.Rank.ToString();
		if (data.Rank <= 3) {
			m_Medal.gameObject.SetActive(true);
			m_Medal.spriteName = "V2-IconMedal" + data.Rank.ToString();
		} else {
			m_Medal.gameObject.SetActive(false);
		}
		// A higher rank number is worse, so a positive difference is a fall: old rank 5 to rank 8
		// gives diff 3, and the fall label shows 3. An old rank of -1 counts as no change.
		int diff = data.Rank - data.OldRank;
		if (diff == 0 || data.OldRank == -1)
		{
			// keep
			m_RankRiseIcon.SetActive(false);
			m_RankRiseLabel.gameObject.SetActive(false);
			m_RankFallIcon.SetActive(false);
			m_RankFallLabel.gameObject.SetActive(false);
			m_RankKeepIcon.SetActive(true);
		}
		else if (diff > 0)
		{
			// fall
			m_RankRiseIcon.SetActive(false);
			m_RankRiseLabel.gameObject.SetActive(false);
			m_RankFallIcon.SetActive(true);
			m_RankFallLabel.gameObject.SetActive(true);
			m_RankKeepIcon.SetActive(false);
			m_RankFallLabel.text = diff.ToString();
		}
		else
		{
			// rise
			m_RankRiseIcon.SetActive(true);
			m_RankRiseLabel.gameObject.SetActive(true);
			m_RankFallIcon.SetActive(false);
			m_RankFallLabel.gameObject.SetActive(false);
			m_RankKeepIcon.SetActive(false);
			m_RankRiseLabel.text = (-diff).ToString();
		}

		m_EmpireName.text = data.GuildID == null ? string.Empty : data.GuildName;

		Vector3 lp = m_MenuIcon.localPosition;
		Transform tr = m_MainName.cachedTransform;
		// The icon's x is the name's x plus its scaled width plus a 20-unit gap.
		float des = tr.localPosition.x + tr.localScale.x * m_MainName.relativeSize.x + 20;
		m_MenuIcon.localPosition = new Vector3(des, lp.y, lp.z);

		m_DisTips.gameObject.SetActive(false);

		if (XCPlayerManager.instance.challengeFlag)
		{
			// Offering a challenge needs several conditions. The viewer must be in the ranking,
			// and the target must be within the single-rank limit or have challenge times left.
			// Both sides must also pass the honour threshold.
			if (root.isSelfInRank()
			    && (data.Rank <= GameSettingAssets.Instance.ChallengeSingleRank || data.ChallengeTimes > 0)
			    && CheckChallengeHonour(data))
			{
				if (data.CanBeAttacked)
				{
					m_ChallengeMax.gameObject.SetActive(false);
					m_ChallengeButton.SetActive(true);

					//Discount
					DiscntEventData discData = XCPlayerManager.instance.GetChallengeDiscount();
					if(discData == null)
					{
						m_DisTips.gameObject.SetActive(false);
					}
					else
					{
						m_DisTips.gameObject.SetActive(true);
						if(discData.discountType == 0)
						{
							m_DisTips.text = string.Format(COCLocalization.L.DAILY_ChallengeBuyTipFix, discData.discountValue);
						}
						else
						{
							// For a percentage discount, a value of 80 becomes 8, and "G1" keeps
							// one significant digit.
							m_DisTips.text = string.Format(COCLocalization.L.DAILY_ChallengeTips, ((int)discData.discountValue/10f).ToString("G1"));
						}
					}
				}
				else
				{
					m_ChallengeMax.gameObject.SetActive(true);
					m_ChallengeMax.text = COCLocalization.L.IET_ChallengeMax;
					m_ChallengeButton.SetActive(false);
				}

				// This runs after the attack branch, so a same-guild target other than the viewer
				// shows the union notice and no button, replacing the earlier state.
				if (XCPlayerManager.instance.Player.GuildInfo != null
				    && data.GuildID == XCPlayerManager.instance.Player.GuildInfo.GuildID
				    && data.UID != XCPlayerManager.instance.Player.GUID)
				{
					m_ChallengeMax.gameObject.SetActive(true);
					m_ChallengeMax.text = COCLocalization.L.IET_ChallengeUnion;
					m_ChallengeButton.SetActive(false);
				}
			}
			else
			{
				m_ChallengeButton.SetActive(false);
				m_ChallengeMax.gameObject.SetActive(false);
			}
		}
		else
		{
			m_ChallengeButton.SetActive(false);
			m_ChallengeMax.gameObject.SetActive(false);
		}

		// Rows alternate between style 0 and 1 by index parity.
		int idx = index % 2;
		if (data.UID == XCPlayerManager.instance.Player.GUID)
		{
			idx = 2;
			m_ChallengeButton.SetActive(false);
		}

		SetStyle(idx);
	}

	private bool CheckChallengeHonour(PlayerRankData data)
	{
		// Both the viewer's achievement points and the target's reputation must be strictly above
		// 3000.
		if (XCPlayerManager.instance.Player.GetAcheivePoint() > 3000
		    && data.ReputationPoint > 3000 )
		{
			return true;
		}

		return false;
	}

	void OnClick()
	{
		EmpirePopupUI.sClickPosition = transform.position;
		mMessageReceiver.SendMessage("OnShowPopup", mData);

	}

	public void OnDrag()
	{
		mMessageReceiver.SendMessage("HidePopup", SendMessageOptions.DontRequireReceiver);
	}

	//Challenge
	//-------------------------------------------------------
	void OnClickChallenge()
	{
		//Challenge Buy Price
		//---Discount
		if (XCPlayerManager.instance.challengeLeftTimes > 0)
		{
			// The cost table is indexed by attempts already used: with a maximum of 5 and 3 left,
			// it reads index 2.
			int costDiamond = GameSettingAssets.Instance.ChallengeCost[GameSettingAssets.Instance.ChallengeMax - XCPlayerManager.instance.challengeLeftTimes];
			DiscntEventData discData = XCPlayerManager.instance.GetChallengeDiscount();
			if(discData != null)
			{
				if(discData.discountType == 0)
				{
					// Discount type 0 replaces the cost with a fixed price.
					costDiamond = (int)discData.discountValue;
				}
				else
				{
					// A percentage discount rounds up: a cost of 15 at value 85 gives 1275 / 100 =
					// 12.75, so 13.
					costDiamond = Mathf.CeilToInt(costDiamond * (int)discData.discountValue/100f);
				}
				EFGlobal.instance.dialogUI.InitComplex(ClickChallengeHandle
				                                       ,string.Format(COCLocalization.L.IBT_ChallengeBuyTip, "[00ff00]" + costDiamond + "[-]"));
			}
			else
			{
				EFGlobal.instance.dialogUI.InitComplex(ClickChallengeHandle
				                                       , string.Format(COCLocalization.L.IBT_ChallengeBuyTip, costDiamond));
			}
			//---Discount
		}
		else
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.MSG_ChallMaxTime);
		}
	}
	void ClickChallengeHandle(bool ret)
	{
		if (ret)
		{
			EFGameManager.instance.StartChallengeBattle(mData.UID, true);
		}
	}
}
