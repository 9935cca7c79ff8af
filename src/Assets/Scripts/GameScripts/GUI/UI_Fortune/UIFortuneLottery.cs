/*
 * Runs the gift-opening slot strip as a state machine driven by Update. OpenLottery stores the
 * gift config, counts what is left, registers the network listener and sets Init. Init loads the
 * icons, and OnOpen moves to RequestGift, which sends EvtInvUseGift. snsReceived then starts
 * Sloting with the won item code; the strip scrolls by speedCurve until the curve's peak time and
 * then picks the matching icon (Gift). It keeps scrolling until that icon crosses the marker,
 * shows the reward dialog and finishes. The open-ten path sends EvtOpenGifts and only refreshes
 * the count.
 */
using UnityEngine;
using System.Collections.Generic;
using ValvaTix;
public class UIFortuneLottery : MonoBehaviour 
{
    
	/// <summary>
	/// cellWidth is the spacing between icons and the wrap unit, and cellCount is the number of
	/// visible cells.
	/// </summary>
	public float cellWidth = 80f;
	public int cellCount = 5;
	public int checkStep = 2;
	
	public GameObject uiRoot;
	public GameObject gridIcons;
	public List<ParticleSystem> particlePackUps;
	public UILabel txtLeftNumber;
	public UILabel txtItemName;
	public AnimationCurve speedCurve;

	public UIButton btnOpen;
    public UIButton btnBuy;
    public UIButton btnBuyTen;
	public UILabelEx lblBuyTen;
	public UICenterGrid buttonGrid;
    public UILabelEx lblLimite;
	
    /// <summary>
    /// X position of the first icon, advanced every frame while spinning.
    /// </summary>
    private float mStartPos;
	private float mCurTime = 0f;
	/// <summary>
	/// Reset from the curve in reinitSpeedTime before each spin.
	/// </summary>
	private float mMaxSpeedTime = 1f;
	private List<UIItemRef> mUIGifts;
	
	private FStatus mStatus;
	
	private List<Item> mLeftGifts;
	private int mLeftNumber;
	
	private int mStartIcon;
	
	private UIItemRef bingoRef;
	public Transform bingGoTran;

    public UISprite praySprite;
	
	public UIPanel mPanel;
	
	private int mUseItemNumber;
	
	private ItemConfig mItemConfig;
	
	private enum FStatus
	{
		None = 0,
		Init,
		WaitOpen,
		RequestGift,
		WaitRequest,
		Sloting,
		Gift,
		Finished,
	}
	
	void Awake () 
	{
		mStatus = FStatus.None;
	}
	
	void OnDestroy()
	{
		WorseAgent.RemoveListener(this);
	}
	
	void OnDisable()
	{
		// Resets the label and destroys the icons, so the next opening starts with a clean strip.
		txtItemName.text = COCLocalization.L.ITEM_Pray;
		txtItemName.color = Color.white;
		
		clearGifts();
	}
	private UIGrid mGrid = null;
	// Use this for initialization
	void Start () 
	{
		clearGifts();

		mGrid = gridIcons.GetComponent<UIGrid>() as UIGrid;

        bingGoTran.gameObject.SetActive(false);
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		switch(mStatus)
		{
		case FStatus.None:
			break;
		case FStatus.Init:
			loadGifts();
			btnOpen.isEnabled = true;
			
			mStatus = FStatus.WaitOpen;
			break;
		case FStatus.WaitOpen:
			break;
		case FStatus.RequestGift:
			// Captures the current strip position so the spin continues from where the icons are.
			mStartPos = mUIGifts[0].transform.localPosition.x;
			requestGiftEvent();
			reinitSpeedTime();
			// Finds the leftmost visible cell from the panel offset; for example, a panel x of
			// -200 with cellWidth 80 gives -((-200-40)/80) = 3.
			mStartIcon = -System.Convert.ToInt32((gridIcons.transform.parent.GetComponent<UIPanel>().transform.localPosition.x - cellWidth/2)/cellWidth);
			mStatus = FStatus.WaitRequest;
			break;
		case FStatus.WaitRequest:
			break;
		case FStatus.Sloting:
			mCurTime += Time.deltaTime;
			// The curve value at the elapsed time is added once per frame, so the curve sets the
			// distance moved each frame.
			mStartPos += speedCurve.Evaluate(mCurTime);
			updateGiftPosition();
			UpdateSlotStatus();
			break;
		case FStatus.Gift:
			mCurTime += Time.deltaTime;
			mStartPos += speedCurve.Evaluate(mCurTime);
			checkGift();
			break;
		case FStatus.Finished:
			btnOpen.isEnabled = true;
			break;
		}
		
		if(uiRoot.activeSelf)
		{
			// Closes the slot whenever the Login scene is active.
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Login")
			{
				CloseSlot();
			}
		}
		
	}
	
	//Action
	public void OpenLottery(ItemConfig itConfig)
	{
		XCItemDataManager mgrData = null;
		
		mItemConfig = itConfig;
		// The config name must contain an underscore, because the part after the first one builds
		// the localization key.
		string[] prayNameArray = itConfig.name.Split('_');
		
        praySprite.spriteName = itConfig.sprite;
		praySprite.MakePixelPerfect();
		txtItemName.text = COCLocalization.L.GetString("ITEM_"+prayNameArray[1]);
		
		mgrData = XCItemDataManager.Instance;
		// The stacks with this code; FirstGift picks from them.
		mLeftGifts = mgrData.getSameItemsByCode(null, itConfig.item_code);
		UIRefreshLeftNumber(mgrData.GetItemCount(itConfig.item_code));
		
		// The listener is registered here and removed in CloseSlot or OnDestroy.
		WorseAgent.AddListener(this, snsReceived);
		
		mStatus = FStatus.Init;
		uiRoot.SetActive(true);
		
		
	}
	
	public void CloseSlot()
	{
		// The slot refuses to close while a request is being sent or the strip is spinning.
		if(mStatus == FStatus.Sloting || mStatus == FStatus.RequestGift)
		{
			return;
		}
		uiRoot.SetActive(false);
		
		WorseAgent.RemoveListener(this);
	}
	
	#region inner method
	
	void updateGiftPosition()
	{
		float newX;
		for(int i = 0; i < mUIGifts.Count; i++)
		{
			// Each icon is placed at mStartPos + i*cellWidth and wrapped by the strip length; if
			// it lands past the visible range it moves back one strip. For example, with 7 icons
			// of 80 the strip is 560 and the limit at mStartIcon 0 is 480, so 500 becomes -60.
			newX = mStartPos + i*cellWidth;
			newX %= (cellWidth*mUIGifts.Count);
			if(newX > (cellWidth*(mStartIcon + cellCount + 1)))
			{
				newX -= (cellWidth*mUIGifts.Count);
			}
			mUIGifts[i].transform.localPosition = new Vector3(newX, mUIGifts[i].transform.localPosition.y, mUIGifts[i].transform.localPosition.z);
		}
		
	}
	
	void UpdateSlotStatus()
	{
		// No target is chosen until the curve reaches its peak-speed time.
		if(mCurTime < mMaxSpeedTime)
		{
			return;
		}
		for(int i = 0; i < mUIGifts.Count; i++)
		{
			// The first icon with the won code becomes the target; if none matches, the status
			// stays Sloting and the strip keeps scrolling.
			if(target_item_code == mUIGifts[i].itRef.item_code)
			{
				mStatus = FStatus.Gift; 
				bingoRef = mUIGifts[i];
				Debug.Log (bingoRef.itRef.item_code );
				break;
			}
		}
	}
	void checkGift()
	{
		updateGiftPosition();
		// Stops once the target's x lies within 30 units to the right of the marker, with the
		// marker's position converted to panel space by subtracting the panel offset.
		if(bingoRef.gameObject.transform.localPosition.x> bingGoTran.transform.localPosition.x - mPanel.transform.localPosition.x)
		{
			if((bingoRef.gameObject.transform.localPosition.x) < (bingGoTran.transform.localPosition.x
				- mPanel.transform.localPosition.x + 30))
			{
				// The dialog shows the strip icon's item reference.
				UIItemDialogBox.sInstance.openDialogGetItem(bingoRef.itRef);
				if(UIHerosAndBags.sInstance != null)
				{
					UIHerosAndBags.sInstance.reload(-1);
				}
				mStatus = FStatus.Finished;

				
			}
		}
	}
	
	void clearGifts()
	{
		// The first call creates the list; later calls destroy the existing icons.
		if(mUIGifts == null)
		{
			mUIGifts = new List<UIItemRef>();
		}
		else
		{
			foreach(UIItemRef uitRef in mUIGifts)
			{
				Destroy (uitRef.gameObject);
			}
			mUIGifts.Clear();
		}
		
		// Resets the panel offset and clip x so the strip starts again at the origin.
		Vector3 vec3 = mPanel.transform.localPosition;
		vec3.x = 0;
		mPanel.transform.localPosition = vec3;
		
		Vector4 vec4 = mPanel.clipRange;
		vec4.x = 0;
		mPanel.clipRange = vec4;
	}
	
	private void loadGifts()
	{
		int i = 0;
		int idx = 0;
		UIItemRef uiRef = null;
		
		List<LootConfig> lootGifts = null;
		
		clearGifts();
		lootGifts = (mItemConfig as GiftConfig).target_items;
		
		// When there are fewer configs than visible cells, cellCount+2 icons are built and the
		// configs repeat; for example, 3 configs with cellCount 5 give 7 icons using indices
		// 0,1,2,0,1,2,0.
		int loopTime = lootGifts.Count;
		if(loopTime > 0 && loopTime < cellCount)
		{
			loopTime = cellCount + 2;
		}
		
		for(i=0; i < loopTime; i++)
		{
			idx = i%lootGifts.Count;
			uiRef = createItemIcon(CheckLevelLoot(lootGifts[idx].item_code,mItemConfig.item_code), gridIcons);
            
			uiRef.transform.localPosition = Vector3.zero;
			uiRef.transform.localScale = Vector3.one;
			
			mUIGifts.Add(uiRef);
		}
		
		// The grid is enabled only for this one Reposition and then disabled, so it does not
		// override the positions set by hand during the spin.
		mGrid.enabled = true;
		mGrid.Reposition();
		mGrid.enabled = false;
	}

    //条件刷道具 逻辑
    private string CheckLevelLoot(string targetItemCode,string prayCode)
    {
        // Rewrites a 7-character code that starts with '1' and has '0' as its fourth character:
        // the sixth character becomes the number of thresholds 1, 20 and 30, each lowered by
        // addLevel, that the player's level meets, with a minimum of 1. For example, addLevel 2 at
        // level 19 gives thresholds -1, 18 and 28, so the count is 2. All other codes are returned
        // unchanged.
        int addLevel = 0;
        int[] range2 = { 1, 20,30}; 
        //根据祈福物品code分配处理等级判断

        if (prayCode == "4010001" || prayCode == "4010007")
        {
            addLevel = 1;
        }
        else if (prayCode == "4010002"|| prayCode == "4010008")
        {
            addLevel = 2;
        }
        else if (prayCode == "4010003" || prayCode == "4010009")
        {
            addLevel = 3;
        }

        int level = XCPlayerManager.instance.Player.GetLevel();

        string temp = targetItemCode;
        char[] LevelSplit = temp.ToCharArray();

        if (LevelSplit.Length == 7)
        {
            if (LevelSplit[0] == '1' && LevelSplit[3] == '0')
            {
                int num = 0;
                for (int i = 0; i < range2.Length; i++)
                {
                    if (level >= range2[i] - addLevel)
                    {
                        num++;
                    }
                }
                if (num<1)
                {
                    num = 1;
                }

                if (num<=3)
                {
                    LevelSplit[5] = num.ToString()[0];

                    temp = new string(LevelSplit);
                }
        
            }
            
        }

        return temp;
    }

    private UIItemRef createItemIcon(string item_code, GameObject goRoot)
	{
		ItemConfig itConfig = null;
		UIItemRef uiRef = null;
		UIPanel uiPanel = null;
		TweenScale  tweenScale = null;
		
		itConfig = ItemAssets.Instance.getItemConfig(item_code);
		// The icon is built as a temporary item reference under the strip. Its own UIPanel and
		// TweenScale are removed so it draws inside the strip's panel without animating, and a
		// drag component is added.
		uiRef = XCItemDataManager.Instance.createTemporaryUIItemRefPray(itConfig.item_code, goRoot, null );
		uiRef.gameObject.layer = goRoot.gameObject.layer;
		
		uiPanel = uiRef.gameObject.GetComponent<UIPanel>();
		if(uiPanel != null)
		{
			Destroy(uiPanel);
		}
		
		tweenScale = uiRef.gameObject.GetComponent<TweenScale>();
		if(tweenScale != null)
		{
			Destroy(tweenScale);
		}
		
		uiRef.gameObject.AddComponent<UIDragPanelContents>();
		
		
		uiRef.name = itConfig.sprite;
		uiRef.refresh(false);
	
		return uiRef;
	}
	
	
	//----------------------
	
		
	private Item FirstGift
	{
		get
		{
			// The first stack with a positive count, or null when every stack is empty.
			Item result = null;
			foreach(Item it in mLeftGifts)
			{
				if(it.stack > 0)
				{
					result = it;
					break;
				}
			}
			return result;
		}
	}
	
	void OnOpen()
	{
		// Opening needs at least one box left and no request or spin in progress.
		if(mLeftNumber <= 0)return;
		if(mStatus == FStatus.RequestGift || mStatus == FStatus.Sloting )return;
		
		if(XCItemDataManager.Instance.IsFull)
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_BagFullHint);
			return;
		}
		
		// Nothing happens when no stack has any items.
		if(FirstGift != null)
		{
			btnOpen.isEnabled = false;
			mStatus = FStatus.RequestGift;
		}
	}
	
	void OnOpenTen()
	{
		
		// Needs at least one empty bag cell; the reply only refreshes the count and no spin is
		// played.
		if(XCSingletonManager.Instance.Singleton<XCItemDataManager>().EmptyCellNumber < 1)
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_BagFullHint);
			return;
		}

        ProcessingMask.Show();
		
		EvtOpenGifts request = new EvtOpenGifts();
		request.setTargetAndGuid(FirstGift, mUseItemNumber);
		WorseAgent.PushMessage(request);
	}
	
	
	
	void OnBuy()
	{
        // Closing destroys the fortune window, and ReOpenLottery, set as the back callback,
        // rebuilds it later through UIFortune.instance.
        UIFortune.instance.OnCloseClick();

        ShopUI unusedUI = ShopUI.instance;
        unusedUI.backButtonCallback = ReOpenLottery;
        unusedUI.Init();
        unusedUI.OnMarketClick();
    }
    void OnBagClick()
    {
        UIFortune.instance.OnCloseClick();

        HeroUI unusedUI = HeroUI.instance;
        unusedUI.backButtonCallback = ReOpenLottery;

        HeroUI.Init(EFObjectID.HID_Centurion);

    }       
	
	
	/// <summary>
	/// Returns to the lottery while any boxes of this code remain, and otherwise to the fortune
	/// menu.
	/// </summary>
	public void ReOpenLottery()
	{
        if (XCItemDataManager.Instance.GetItemCount(mItemConfig.item_code) > 0)
        {
            UIFortune.instance.ShowLottery(mItemConfig.item_code);
        }
        else
        {
            UIFortune.instance.ShowFortune();
        }
    }
	
	#region ui refresh

	void UIRefreshLeftNumber(int num)
	{
		mLeftNumber = num;
		if(mLeftNumber == 0)
		{
			txtLeftNumber.text = COCLocalization.L.ITEM_LeftEmpty;
			btnOpen.gameObject.SetActive(false);
			btnBuy.gameObject.SetActive(true);
            btnBuyTen.gameObject.SetActive(false);
        }
		else
		{
			txtLeftNumber.text = COCLocalization.L.ITEM_LeftGiftBox + " " + mLeftNumber;
			btnOpen.gameObject.SetActive(true);
			btnBuy.gameObject.SetActive(false);
			
			// The multi-open button appears at 3 or more boxes and opens at most 10; for example,
			// 7 left opens 7, and 15 left opens 10.
			if(mLeftNumber >= 3)
            {
                btnBuyTen.gameObject.SetActive(true);
				
				if (mLeftNumber >= 10)
				{
					mUseItemNumber = 10;
				}
				else
				{
					mUseItemNumber = mLeftNumber;
				}
				lblBuyTen.text = string.Format(COCLocalization.L.ITEM_PrayTen,mUseItemNumber);
			}
            else
            {
                btnBuyTen.gameObject.SetActive(false);
            }
        }
		
		
		buttonGrid.repositionNow = true;

        lblLimite.text = string.Format(COCLocalization.L.ITEM_PrayLimit, GameSettingAssets.Instance.GiftMaxPerDay, XCPlayerManager.instance.ParyRemaintTimes);		 
	}
	#endregion
	void reinitSpeedTime()
	{
		// Uses the time of the second-to-last key as the peak-speed time, so the curve needs at
		// least two keys.
		Keyframe[] keyframes = speedCurve.keys;
		mCurTime = 0;
		mMaxSpeedTime = keyframes[keyframes.Length-2].time;
	}
	
	void requestGiftEvent()
	{
		Item itGift = null;
		EvtInvUseGift request = null;
		
		itGift = FirstGift;
		// Returns without sending anything when no box is left.
		if(itGift == null)
		{
			return;
		}
		request = new EvtInvUseGift();

		request.setGuid(itGift.item_guid);
		WorseAgent.PushMessage(request);
		
		// The mask is hidden again in snsReceived.
		ProcessingMask.Show( );
	}
	private string target_item_code;
	/// <summary>
	/// On success the first gained item decides where the strip stops, the inventory is updated,
	/// the spin starts and the count drops by one. Codes -4, -6 and -100 show their own tips; any
	/// other code shows the no-box tip and finishes. The handler returns true for every event.
	/// </summary>
	public bool snsReceived(WWWObject evt)
	{
		EvtInvUseGift response = null;
		
		if(evt is EvtInvUseGift)
        {
            response = evt as EvtInvUseGift;
			ProcessingMask.Hide();
			if(response.Code == 0)
			{
				target_item_code = response.GainItems[0].item_code;
				response.ReinitGifts();
				mStatus = FStatus.Sloting; 
			}
            else if(response.Code == -4)
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_BoxGetItemConfigNotExit, Color.red);
            }
            else if (response.Code == -6)
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_BoxGetBagFull, Color.red);
            }
			else if (response.Code == -100)
            {
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_PrayLimitTips);
            }
			else{
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_NoGiftBox);
				mStatus = FStatus.Finished;
			}
			
			if(response.Code == 0)
			{
				UIRefreshLeftNumber(mLeftNumber - 1);
			}
			
		}
        else if (evt is EvtOpenGifts)
        {
            UpdateLeftNum();
		}
        return true;
	}

    void UpdateLeftNum()
    {
        // Recounts from the item store instead of subtracting, since a multi-open can use several
        // boxes.
        UIRefreshLeftNumber(XCItemDataManager.Instance.GetItemCount(mItemConfig.item_code));
    }
	#endregion
}
