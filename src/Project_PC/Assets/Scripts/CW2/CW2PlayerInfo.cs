/*
 * Shows the local player's name, level, logo, force, HP bar and medal count, and offers a way to
 * restore HP. UpdateStatusAndHp sets the status text, refreshes the bar, and shows the buy button
 * only while the avatar is idle or choosing and the HP fraction is below 1. Away from home, the
 * restore uses an inventory item. At home, it costs gems after a confirmation.
 */
using ValvaTix;
using UnityEngine;

public class CW2PlayerInfo : MonoBehaviour
{
	public UILabelEx lblName;

	public UILabel lblLevel;

	public UISprite sprLogo;

	public UILabelEx lblForceName;

	public UISprite sprForceIcon;

	public UIScrollBar HpBar;

	public UILabel lblStatus;

	public UILabelEx lblMedal;

	public GameObject btnBuy;

	public void Init()
	{
		lblName.text = XCPlayerManager.instance.Player.GetNickName();
		lblLevel.text = EFUtility.PlayerExp2Level(XCPlayerManager.instance.Player.GetExp()).ToString();
		sprLogo.spriteName = LogoData.Instance.GetLogoData(XCPlayerManager.instance.Player.CurLogo).spriteIcon;
		sprLogo.MakePixelPerfect();
		lblForceName.text = EFUtility.GetForceName(XCPlayerManager.instance.Player.FORCE_ID);
		sprForceIcon.spriteName = EFUtility.GetForceIcon(XCPlayerManager.instance.Player.FORCE_ID);
		HpBar.barSize = CityWar2Data.Instance.mPlayerData.GetHPPercent();
		lblMedal.text = XCPlayerManager.instance.Player.CurMedalNum.ToString();
		lblStatus.text = string.Empty;
	}

	public void UpdateStatusAndHp(string text)
	{
		lblStatus.text = text;
		HpBar.barSize = CityWar2Data.Instance.mPlayerData.GetHPPercent();
		if ((BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus == CW2CityManager.LocalAvaterStatus.None || BattleChooseUI.instance.m_CityWar2Root.mLocalAvaterStatus == CW2CityManager.LocalAvaterStatus.Choice) && CityWar2Data.Instance.mPlayerData.GetHPPercent() < 1f)
		{
			btnBuy.SetActive(true);
		}
		else
		{
			btnBuy.SetActive(false);
		}
	}

	public void OnBuyHpClick()
	{
		if (!CityWar2Data.Instance.CheckIsMyHome())
		{
			// Looks up the item by this code; if the inventory has none, the player only gets a
			// tip.
			string code = "2080010";
			Item itemByCode = XCItemDataManager.Instance.GetItemByCode(code);
			if (itemByCode != null)
			{
				EFGlobal.instance.UseWarRecoverItem(itemByCode.item_guid);
			}
			else
			{
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_NotEnoughWarBlood);
			}
		}
		else
		{
			int num = CalcRecoverHp();
			// A cost of 0 means there is nothing to restore, so no dialog appears.
			if (num > 0)
			{
				// The cost is checked against the gem count first, so the dialog only appears when
				// the player can pay.
				if (num > XCPlayerManager.instance.Player.GetGem())
				{
					EFGlobal.instance.popupTips.PushTip(COCLocalization.L.CW_NotEnoughGemTips);
					return;
				}
				EFGlobal.instance.dialogUI.InitComplex(OnBuyHpClickHandle, string.Format(COCLocalization.L.CW_BuyHpTips, num));
			}
		}
	}

	private void OnBuyHpClickHandle(bool ret)
	{
		// Only a confirmed dialog sends the restore request.
		if (ret)
		{
			new EvtRecoverHp(OnBuyHpClickHandleCallBack);
		}
	}

	private void OnBuyHpClickHandleCallBack(bool ret)
	{
	}

	private int CalcRecoverHp()
	{
		// The cost is the gap between 10000 and the current HP, divided by the change rate with
		// integer division. With 7500 HP and a rate of 50 that is 2500 / 50 = 50; the remainder is
		// dropped, so 2530 also gives 50. HP at or above 10000 costs 0.
		int num = 10000 - (int)CityWar2Data.Instance.mPlayerData.mCurHP;
		if (num > 0)
		{
			return num / (int)CityWar2PredefinedData.Instance.m_ChangeRate;
		}
		return 0;
	}
}
