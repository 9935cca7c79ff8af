/*
 * Shows a player waiting in the current city. When that player can be attacked, it shows an attack
 * button with the pick-an-enemy title. Otherwise the title marks them as the local player, a force
 * mate or someone else. The attack request carries the current city and the waiting player's uid.
 */
using UnityEngine;

public class CW2WaitInfo : MonoBehaviour
{
	public UILabelEx lblName;

	public UILabel lblLevel;

	public UISprite sprLogo;

	public UILabelEx lblForceName;

	public UISprite sprForceIcon;

	public UILabelEx lblTitle;

	public GameObject btnAttack;

	private BattleWaitData mData;

	public void Init(BattleWaitData data)
	{
		// mData is stored first because CheckCanAttack reads it.
		mData = data;
		lblName.text = data.name;
		lblLevel.text = EFUtility.PlayerExp2Level(data.exp).ToString();
		sprLogo.spriteName = LogoData.Instance.GetLogoData(data.logoID).spriteIcon;
		lblForceName.text = EFUtility.GetForceName(data.forceID);
		sprForceIcon.spriteName = EFUtility.GetForceIcon(data.forceID);
		if (CheckCanAttack(data.isAttackForce))
		{
			btnAttack.gameObject.SetActive(true);
			lblTitle.text = COCLocalization.L.CW_SelectWarEnemy;
		}
		else
		{
			btnAttack.gameObject.SetActive(false);
			if (data.uid == XCPlayerManager.instance.Player.GUID)
			{
				lblTitle.text = COCLocalization.L.CW_SelectWarMy;
			}
			else if (data.forceID == XCPlayerManager.instance.Player.FORCE_ID)
			{
				lblTitle.text = COCLocalization.L.CW_SelectWarFriend;
			}
			else
			{
				lblTitle.text = COCLocalization.L.CW_SelectWarAlain;
			}
		}
	}

	private void CW2ClickAttack()
	{
		// An attack only goes ahead while the local avatar is in Choice status; otherwise a tip
		// says it cannot.
		if (BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus != CW2CityManager.LocalAvaterStatus.Choice)
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_CannotAttackTips);
		}
		else
		{
			BattleChooseUI.instance.m_CityWar2Root.BeginAttack((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID, mData.uid);
		}
	}

	private bool CheckCanAttack(bool isAttack)
	{
		// Only a waiting player with status 0 from another force can be attacked.
		if (mData.status != 0)
		{
			return false;
		}
		if (mData.forceID == XCPlayerManager.instance.Player.FORCE_ID)
		{
			return false;
		}
		CW2City cityData = BattleChooseUI.instance.m_CityWar2Root.GetCityData((int)CityWar2Data.Instance.mPlayerData.mCurPosCityID);
		// If the waiting player is on the attacking side, the local player can attack only when
		// the current city belongs to their own force. If the waiting player defends, the city
		// must belong to another force. For example, when the local force holds the city and an
		// attacker from another force waits, the button shows.
		if (isAttack)
		{
			if (cityData.m_Data.mForceID == XCPlayerManager.instance.Player.FORCE_ID)
			{
				return true;
			}
			return false;
		}
		if (cityData.m_Data.mForceID != XCPlayerManager.instance.Player.FORCE_ID)
		{
			return true;
		}
		return false;
	}
}
