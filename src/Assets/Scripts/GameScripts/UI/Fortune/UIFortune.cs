/*
 * Window that switches between the gift menu (FortuneMain), the lottery (FortuneLottery) and a
 * message panel. It is a lazy singleton built through CocUIUtility that returns null while
 * TutWidgetReference has no instance. OnDestroy clears the singleton, so the next access after
 * OnCloseClick builds a new window. ShowFortune hides everything and sends EvtOpenGiftsCount when
 * the scene has a shrine, and otherwise shows the message panel; ShowFortuneCallBack reveals the
 * menu.
 */
using UnityEngine;
using ValvaTix;
public class UIFortune : CocUIBase
{
	public GameObject FortuneMain;
	public GameObject FortuneLottery;
	public GameObject needMessage;

	private static UIFortune _instance = null;
	public static UIFortune instance
	{
		get
		{
			if(null == _instance)
			{
				// Returns null without creating anything when there is no tutorial widget
				// reference.
				if(TutWidgetReference.sInstance == null)
				{
					return null;
				}
				if(_instance == null)
				{
					_instance = CocUIUtility.CreateUI<UIFortune>(null, null);
				}
			}
			return _instance;
		}
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	public void OnClickPrayIcon(string itemCode)
	{
		ShowLottery(itemCode);
	}
	
	public void ShowLottery(string itemCode)
	{
		Open(true);
		EFGameManager.instance.BindAllSendData(false);
		gameObject.SetActive(true);
		FortuneMain.SetActive(false);
		FortuneLottery.SetActive(true);
		FortuneLottery.GetComponent<UIFortuneLottery>().OpenLottery(XCItemDataManager.Instance.getItemConfigByCode(itemCode));	
		needMessage.SetActive(false);
	}

	public void ShowFortune()
	{
		if(EFCamera.instance.activeSceneManager.shrine != null)
		{
			gameObject.SetActive(false);
			FortuneMain.SetActive(false);
			FortuneLottery.SetActive(false);
			needMessage.SetActive(false);
			EvtOpenGiftsCount evt = new EvtOpenGiftsCount();
			WorseAgent.PushMessage(evt);
		}
		else
		{
			gameObject.SetActive(true);
			FortuneMain.SetActive(false);
			FortuneLottery.SetActive(false);
			needMessage.SetActive(true);
		}
		Open(true);
	}
	
	
	public void ShowFortuneCallBack()
	{
		gameObject.SetActive(true);
		FortuneMain.SetActive(true);
		FortuneMain.GetComponent<UIFortuneMain>().Refresh();
	}
	
	public void OnReturnClick()
	{
		gameObject.SetActive(true);
		FortuneMain.SetActive(true);
		FortuneMain.GetComponent<UIFortuneMain>().Refresh();
		FortuneLottery.SetActive(false);
	}

	public void OnCloseClick()
	{
		FortuneMain.SetActive(false);
		FortuneLottery.SetActive(false);
		gameObject.SetActive(false);
		// Destroying the window also clears the singleton through OnDestroy.
		Destroy (gameObject);
	}
	
	/// <summary>
	/// Maps the copper, silver and gold pray IDs to the blue, purple and orange quality colors, and
	/// returns white when nothing matches.
	/// </summary>
	public Color GetColor(EFObjectID prayID)
	{
		Color result = Color.white;
		for(int i = 0; i < ItemAssets.Instance.qualityColors.Count; i++)
		{
			if(ItemAssets.Instance.qualityColors[i].quality == EConfig.QType.blue && prayID == EFObjectID.PRAY_PrayCopper)
			{
				result = ItemAssets.Instance.qualityColors[i].color;
			}
			else if(ItemAssets.Instance.qualityColors[i].quality == EConfig.QType.purple && prayID == EFObjectID.PRAY_PraySilver)
			{
				result = ItemAssets.Instance.qualityColors[i].color;
			}
			else if(ItemAssets.Instance.qualityColors[i].quality == EConfig.QType.orange && prayID == EFObjectID.PRAY_PrayGold)
			{
				result = ItemAssets.Instance.qualityColors[i].color;
			}
		}
		return result;
	}
	
	private void OnNeedMessageClick()
	{
		// Closes this window first, then opens the shop on its army tab.
		OnCloseClick();
		ShopUI ununsedUI = ShopUI.instance;
		ununsedUI.Init();
		ununsedUI.OnArmyClick();
	}
}
