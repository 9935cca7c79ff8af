using UnityEngine;

public class InputPicCard : MonoBehaviour
{
	public UISprite faceIcon;
	public UISprite genderIcon;
	public UISprite selectIcon;
	public UISprite lockIcon;
    public UISprite spcIcon;
    public UILabel lblGroup;

	private InputNameUI mInputNameUI;

	public LogoDataPreDefineData mData;
	public bool					mIsLock = true;

	void Awake()
	{
		selectIcon.gameObject.SetActive(false);
		lockIcon.gameObject.SetActive(false);
        spcIcon.gameObject.SetActive(false);
	}

	public void Init( LogoDataPreDefineData data, InputNameUI nameUI, bool isLock )
	{
		this.faceIcon.spriteName = data.spriteIcon;
		this.faceIcon.MakePixelPerfect();
		this.mInputNameUI = nameUI;
		this.mData = data;
		this.mIsLock = isLock;

        if (mData.logoType == LogoType.boy)
        {
            genderIcon.color = LogoData.Instance.BoyColor;
        }
        else if (mData.logoType == LogoType.girl)
        {
            genderIcon.color = LogoData.Instance.GirlColor;
        }
        else if (mData.logoType == LogoType.spc)
        {
            genderIcon.color = LogoData.Instance.SpcColor;
        }
        else if (mData.logoType == LogoType.time)
        {
            genderIcon.color = LogoData.Instance.TimeColor;
            spcIcon.gameObject.SetActive(true);
        }

        if (mIsLock == true)
        {
            lockIcon.gameObject.SetActive(true);
        }
        else
        {
            lockIcon.gameObject.SetActive(false);
        }

        if (mData.groupID == GroupIDs.none)
        {
            lblGroup.gameObject.SetActive(false);
        }
        else
        {
            lblGroup.gameObject.SetActive(true);
            lblGroup.text = COCLocalization.L.GetString("MSG_" + mData.groupID.ToString());
        }
	}

    public void OnPicClick()
    {
        SelectPic();

        if (mIsLock == true)
        {
            if (mData.groupID != GroupIDs.none)
            {
                if (!FindUnlockSameGroup())
                {
                    EFGlobal.instance.dialogUI.InitComplex(UnLockHandle, string.Format(COCLocalization.L.MSG_UnlockGroupTips, COCLocalization.L.GetString("MSG_" + mData.groupID.ToString())));
                }
                else
                {
                    EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.MSG_UnlockGroupFailTips, COCLocalization.L.GetString("MSG_" + mData.groupID.ToString())), Color.red);
                }
            }
            else
            {
                if (CheckUnlockRequire(mData))
                {
                    EFGlobal.instance.dialogUI.InitComplex(UnLockHandle, COCLocalization.L.OM_LogoUnLockMsg);
                }
                else
                {
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.GetString(mData.desp), Color.red);
                }
            }
        }
    }
    private bool FindUnlockSameGroup()
    {
        for (int i = 0; i < LogoData.Instance.TimeLogo.Length; ++i)
        {
            LogoDataPreDefineData data = LogoData.Instance.TimeLogo[i];
            if (data.groupID == mData.groupID && data.logoID != mData.logoID && !EFUtility.CheckLockLogo(data.logoID))
            {
                return true;
            }
        }
        return false;
    }

    private void UnLockHandle(bool ret)
    {
        if (ret == true)
        {
            UnlockLogo( mData.logoID );
        }
    }
    private bool CheckUnlockRequire(LogoDataPreDefineData data)
    {
        if (data.logoType == LogoType.spc)
        {
            if (data.logoID == EFObjectID.AVT_Spc01)
            {
                if (XCPlayerManager.instance.Player.sRank == 1 && XCPlayerManager.instance.Player.GetAcheivePoint() > 1000)
                {
                    return true;
                }
            }
            else if (data.logoID == EFObjectID.AVT_Spc02)
            {
                if (XCPlayerManager.instance.Player.heroDict.ContainsKey(EFObjectID.HID_Centurion) && XCPlayerManager.instance.Player.heroDict[EFObjectID.HID_Centurion].level >= 40)
                {
                    return true;
                }
            }
            else if (data.logoID == EFObjectID.AVT_Spc03)
            {
                if (XCPlayerManager.instance.Player.heroDict.ContainsKey(EFObjectID.HID_Athena) && XCPlayerManager.instance.Player.heroDict[EFObjectID.HID_Athena].level >= 40)
                {
                    return true;
                }
            }
            else if (data.logoID == EFObjectID.AVT_Spc04)
            {
                if (XCPlayerManager.instance.Player.gRank == 1 && XCPlayerManager.instance.Player.GetAcheivePoint() > 1000)
                {
                    return true;
                }
            }
            else if (data.logoID == EFObjectID.AVT_Spc05)
            {
                if (XCPlayerManager.instance.Player.heroDict.ContainsKey(EFObjectID.HID_Panda) && XCPlayerManager.instance.Player.heroDict[EFObjectID.HID_Panda].level >= 40)
                {
                    return true;
                }
            }
            else if (data.logoID == EFObjectID.AVT_Spc06)
            {
                if (XCPlayerManager.instance.Player.heroDict.ContainsKey(EFObjectID.HID_Aphrodite) && XCPlayerManager.instance.Player.heroDict[EFObjectID.HID_Aphrodite].level >= 40)
                {
                    return true;
                }
            }
            else if (data.logoID == EFObjectID.AVT_Spc07)
            {
                if (XCPlayerManager.instance.Player.heroDict.ContainsKey(EFObjectID.HID_Spartacus) && XCPlayerManager.instance.Player.heroDict[EFObjectID.HID_Spartacus].level >= 40)
                {
                    return true;
                }
            }
            else if (data.logoID == EFObjectID.AVT_Spc08)
            {
                if (XCPlayerManager.instance.Player.heroDict.ContainsKey(EFObjectID.HID_Artemis) && XCPlayerManager.instance.Player.heroDict[EFObjectID.HID_Artemis].level >= 40)
                {
                    return true;
                }
            }
            else if (data.logoID == EFObjectID.AVT_Spc09)
            {
                if (XCPlayerManager.instance.Player.heroDict.ContainsKey(EFObjectID.HID_Zeus) && XCPlayerManager.instance.Player.heroDict[EFObjectID.HID_Zeus].level >= 40)
                {
                    return true;
                }
            }
            return false;
        }
        else if (data.logoType == LogoType.time)
        {
            if (EFGlobal.ServerTimeStamp > data.startTime && EFGlobal.ServerTimeStamp < data.endTime)
            {
                return true;
            }
            return false;
        }
        return true;
    }


	public void SelectPic()
	{
		mInputNameUI.OnLogoSelect( mData, mIsLock );
		selectIcon.gameObject.SetActive(true);
	}
	
	public void UnSelect()
	{
		selectIcon.gameObject.SetActive(false);
	}

	private void UnlockLogo(EFObjectID logoID)
	{
		EvtUnlockHead evt = new EvtUnlockHead();
		evt.setData( this );

		WorseAgent.PushMessage( evt );
	}

	public void Unlock()
	{
		this.mIsLock = false;
		this.lockIcon.gameObject.SetActive(false);
	}
}
