using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class InputNameUI : CocUIBase
{
	private static InputNameUI _instance = null;
	public static InputNameUI instance {
		get {
			if(null == _instance)
			{
				if (TutWidgetReference.sInstance == null) {
					return null;
				}
				if(_instance == null)
				{
					_instance = CocUIUtility.CreateUI<InputNameUI>("InputNameRoot", null);
				}
			}
			return _instance;
		}
	}

	public GameObject facePrefab;
	public UIGrid grid;
	public UIInput nickName;
	public UILabelEx logoDesp;
	public UIButtonEx btnRandom;
	public GameObject btnChangeName;
	public GameObject btnChangeLogo;

	public delegate bool deSubmit(string text);
	public delegate void deDone();

	public deSubmit mSubmitHandler;
	public deDone mDoneHandler;
	private List<InputPicCard> mCardList = new List<InputPicCard>();

	public LogoDataPreDefineData  		mSelectData;
	private bool						mLocked;
	private bool						mNeedName;

	public void Hide ()
	{
		this.Close();
	}
	protected override void OnClose ()
	{
		GameObject.Destroy(gameObject);
	}
	public void Display(bool needName, deSubmit submitHandler = null)
	{
		this.Open ();

		mNeedName = needName;
		if (needName == true) {
			nickName.enabled = true;
			nickName.activeColor = new UnityEngine.Color(0.15f,0.15f,0.15f);
			btnRandom.Enable();
			btnChangeName.SetActive(true);
			btnChangeLogo.SetActive(false);
		} else {
			nickName.enabled = false;
			nickName.activeColor = new UnityEngine.Color(0.3f,0.3f,0.3f);
			btnRandom.Disable();
			btnChangeName.SetActive(false);
			btnChangeLogo.SetActive(true);
		}

		string name = XCPlayerManager.instance.Player.GetNickName();
		if (name != string.Empty && name.Length <= 10) {
			nickName.text = XCPlayerManager.instance.Player.GetNickName();
		} else {
			OnRandomClick();
		}
		
		for(int i = 0 ; i < mCardList.Count ; i++)
		{
			GameObject.Destroy(mCardList[i].gameObject);
		}
		mCardList.Clear();
		
		mSubmitHandler = submitHandler;
		
		for(int i = 0 ; i < LogoData.Instance.NormalLogo.Length ; i ++)
		{
			GameObject 			button 	= GameObject.Instantiate(facePrefab) as GameObject;
			button.transform.parent 	= grid.transform;
			button.transform.localScale = Vector3.one;
			button.transform.localPosition = Vector3.zero;
			InputPicCard card 			= button.GetComponent<InputPicCard>();
			card.Init(LogoData.Instance.NormalLogo[i], this, false);
			mCardList.Add(card);
		}

        for (int i = 0; i < LogoData.Instance.TimeLogo.Length; i++)
        {
            LogoDataPreDefineData data = LogoData.Instance.TimeLogo[i];
            bool locked = EFUtility.CheckLockLogo(data.logoID);
            if (data.isOpen || !locked)
            {
                if (EFGlobal.ServerTimeStamp >= data.startTime && EFGlobal.ServerTimeStamp < data.endTime || !locked)
                {
                    GameObject button = GameObject.Instantiate(facePrefab) as GameObject;
                    button.transform.parent = grid.transform;
                    button.transform.localScale = Vector3.one;
                    button.transform.localPosition = Vector3.zero;
                    InputPicCard card = button.GetComponent<InputPicCard>();
                    card.Init(LogoData.Instance.TimeLogo[i], this, locked);
                    mCardList.Add(card);
                }
            }
        }

        for (int i = 0; i < LogoData.Instance.SpcLogo.Length; i++)
        {
            LogoDataPreDefineData data = LogoData.Instance.SpcLogo[i];
            bool locked = EFUtility.CheckLockLogo(data.logoID);
            if (data.isOpen || !locked)
            {
                GameObject button = GameObject.Instantiate(facePrefab) as GameObject;
                button.transform.parent = grid.transform;
                button.transform.localScale = Vector3.one;
                button.transform.localPosition = Vector3.zero;
                InputPicCard card = button.GetComponent<InputPicCard>();
                card.Init(data, this, locked);
                mCardList.Add(card);
            }
        }

        mCardList[0].SelectPic();

        foreach (InputPicCard card in mCardList)
        {
            if (card.mData.logoID == XCPlayerManager.instance.Player.CurLogo)
            {
                card.SelectPic();
                break;
            }
        }
        grid.repositionNow = true;
	}
    private void OnRandomClick()
    {
        if (mSelectData != null)
        {
            if (mSelectData.logoType == LogoType.girl)
            {
                nickName.text = RndNickname.Instance.GetRndName(false);
            }
            else
            {
                nickName.text = RndNickname.Instance.GetRndName(true);
            }
        }
        else
        {
            nickName.text = RndNickname.Instance.GetRndName(true);
        }
    }

	public void OnLogoSelect( LogoDataPreDefineData data, bool locked )
	{
		foreach(InputPicCard card in mCardList)
		{
			card.UnSelect();
		}

		mSelectData = data;
		mLocked = locked;
        if (EFGlobal.ServerTimeStamp >= data.startTime && EFGlobal.ServerTimeStamp <= data.endTime && locked && data.logoType == LogoType.time)
        {
            logoDesp.text = COCLocalization.L.OM_LogoLeftTime + EFUtility.ConvertToStringShort((int)(data.endTime - EFGlobal.ServerTimeStamp));
        }
        else
        {
            logoDesp.text = COCLocalization.L.GetString(mSelectData.desp);
        }
	}
    private void OnChangeNameOKClick()
    {
        if (mLocked)
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.OM_LogoLockedTip);
            return;
        }

        if(string.IsNullOrEmpty(nickName.text))
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.WM_InvoidNickname);
            return;
        }
        if (nickName.enabled == true)
        {
            EFGlobal.instance.dialogUI.InitComplex(OnClickSureHandle, string.Format(COCLocalization.L.WM_NickNameTips, nickName.text));
        }
    }
	private void OnClickSureHandle(bool ret)
	{
        if (ret == true && nickName.enabled == true && mSubmitHandler != null && mSubmitHandler(nickName.text))
        {
			gameObject.SetActive(false);

			if(mDoneHandler != null)
			{
				mDoneHandler();
				mDoneHandler = null;
			}
			SetHead(mSelectData.logoID);
		}
	}

	private bool CheckLock(EFObjectID logoID)
	{
		foreach(InputPicCard card in mCardList)
		{
			if(card.mData.logoID == logoID && !card.mIsLock)
			{
				return false;
			}
		}

		return true;
	}

    private void OnChangeFaceOkClick()
    {
        if (CheckLock(mSelectData.logoID))
        {
            EFGlobal.instance.popupTips.PushTip(COCLocalization.L.OM_LogoLockedTip);
        }
        else
        {
            SetHead(mSelectData.logoID);
            Hide();
        }
    }

	private void OnChangeFaceCancelClick()
	{
		this.Hide();
	}

	private void OnQuickExit()
	{
        if (mNeedName == false)
        {
            this.Hide();
        }
    }

	private void SetHead(EFObjectID logoID)
	{
		EvtSetHead evt = new EvtSetHead();
		evt.setData( logoID );

		WorseAgent.PushMessage( evt );
	}

    void OnDisable()
    {
        try
        {
            string nickname = XCPlayerManager.Me.GetNickName();
            if (nickname.StartsWith("g_"))
            {
                if (GameSettingAssets.HasToggleS((int)SettingToggle.LogStackTrace))
                {
                    System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(1, true);
                    new ClientLogEvent("INN: " + nickname, this.nickName.text + "\n" 
                        + this.nickName.enabled + "\n" + st.ToString());
                }
            }
        }
        catch { }
    }
}
