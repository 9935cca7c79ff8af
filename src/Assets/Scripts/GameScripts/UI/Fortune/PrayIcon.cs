/*
 * One entry in the fortune menu. InitPrayIcon loads the gift config for a code and uses its name
 * and sprite for the picture and the localized texts. Refresh re-reads the count label from the
 * item store, and a click refreshes it before asking UIFortune to open the lottery.
 */
using UnityEngine;
public class PrayIcon : MonoBehaviour
{
	public UISprite praySprite;
	public UILabelEx prayName;
	public UILabelEx prayDesp;
	public UILabelEx prayInfo;
	
	private int mLeftNum;
	private string mItemCode;

	public void InitPrayIcon(string itemCode)
	{
		mItemCode = itemCode;
		GiftConfig itemCfg = ItemAssets.Instance.GetGiftByCode(mItemCode);
		
		string[] fortuneNameArray = itemCfg.name.Split('_');
		// The sprite name comes from the part after the first underscore of the config name.
		praySprite.spriteName = fortuneNameArray[1];
		praySprite.MakePixelPerfect();
		prayName.text = COCLocalization.L.GetString(itemCfg.sprite);
		prayDesp.text = COCLocalization.L.GetString(itemCfg.sprite + "Desp");
		
		mLeftNum = XCItemDataManager.Instance.GetItemCount(mItemCode);
		// A count of zero shows a red buy prompt; otherwise the remaining count is shown in green.
		if(mLeftNum == 0)
		{
			prayInfo.text = COCLocalization.L.ITEM_Buy;
			prayInfo.color = Color.red;
		}
		else
		{
			prayInfo.text = string.Format(COCLocalization.L.ITEM_Left, mLeftNum);
			prayInfo.color = Color.green;
		}
	}
	
	public void Refresh()
	{
		mLeftNum = XCItemDataManager.Instance.GetItemCount(mItemCode);
		if(mLeftNum == 0)
		{
			prayInfo.text = COCLocalization.L.ITEM_Buy;
			prayInfo.color = Color.red;
		}
		else
		{
			prayInfo.text = string.Format(COCLocalization.L.ITEM_Left, mLeftNum);
			prayInfo.color = Color.green;
		}
	}

	public void OnPrayIconClick()
	{
		// Recounts before opening, so the label is current when the player returns.
		Refresh();
		UIFortune.instance.OnClickPrayIcon(mItemCode);
	}
}
