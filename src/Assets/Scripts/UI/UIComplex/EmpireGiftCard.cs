/*
 * Shows one gift entry with its sender, remaining count, gem amount and countdown, and tracks it
 * through a small state machine. Init maps the data's curStatus 0 to 3 onto normal, already taken,
 * or one of two closed states. Update refreshes the countdown only while normal, and closes the
 * card when the count runs out or the time expires. The ChangeTo methods write the new status back
 * into the shared data object, so a rebuilt card keeps its state.
 */
using UnityEngine;
using EZProtocol;

public class EmpireGiftCard : MonoBehaviour 
{
	public UILabelEx lblLeftNum;
	public UILabelEx lblMasterName;
	public UILabelEx lblGemNum;
	public UILabelEx lblLeftTime;	
	public EmpireGiftData mData;
	public UISprite	btnGet;
	
	private EmpireShopObjectRoot mRoot;
	
	private CurStatus mCurStatus = CurStatus.init;
	
	private enum CurStatus
	{
		init = 0,
		normal,
		alreadyGet,
		close,
	}

	public void Init(EmpireGiftData data,EmpireShopObjectRoot root)
	{
		lblMasterName.text = data.sender.name;
		lblLeftNum.text = string.Format(COCLocalization.L.IET_LeftEmpireShopNumber, data.leftNumber);
		lblGemNum.text = "x" + data.gem;
		lblLeftTime.text = COCLocalization.L.MSG_Left + EFUtility.ConvertToStringShort((int)(data.endTime - EFGlobal.ServerTimeStamp));
		mData = data;
		mRoot = root;
		lblLeftTime.color = new Color((float)(255/255.0),(float)(132/255.0),(float)(0/255.0));
		
		if(mData.curStatus == 0)
		{
			SetUIStatus(true);
			mCurStatus = CurStatus.normal;
		}
		else if(mData.curStatus == 1)
		{
			ChangeToAlreadyGet();
		}
		else if(mData.curStatus == 2)
		{
			ChangeToCloseZero();
		}
		else 
		{
			ChangeToCloseData();
		}
	}

	/// <summary>
	/// Every state except init forwards the same data to the root; init ignores clicks made before
	/// Init has run.
	/// </summary>
	void OnClickGet()
	{
		switch(mCurStatus)
		{
		case CurStatus.init:
			break;
		case CurStatus.normal:
			mRoot.DisplayGetReward(mData);
			break;
		case CurStatus.alreadyGet:
			mRoot.DisplayGetReward(mData);
			break;
		case CurStatus.close:
			mRoot.DisplayGetReward(mData);
			break;
		}
	}
	
	void Update()
	{
		switch(mCurStatus)
		{
		case CurStatus.init:
			break;
		case CurStatus.normal:
			if(mData != null){
				if(mData.leftNumber > 0)
				{
					// The remaining seconds are endTime minus server time; at zero or below, the
					// card switches to the expired-time message.
					int timeTmp = (int)(mData.endTime - EFGlobal.ServerTimeStamp);
					if( timeTmp > 0){
						lblLeftTime.text = COCLocalization.L.MSG_Left + EFUtility.ConvertToStringShort((int)(mData.endTime - EFGlobal.ServerTimeStamp));
					}else{
						ChangeToCloseData();
					}
				}
				else
				{
					ChangeToCloseZero();
				}
			}
			break;
		case CurStatus.alreadyGet:
			break;
		case CurStatus.close:
			break;
		}
	}
	
	/// <summary>
	/// Used when leftNumber is not positive; stores curStatus 2.
	/// </summary>
	void ChangeToCloseZero()
	{
		lblLeftTime.color = Color.red;
		mCurStatus = CurStatus.close;
		lblLeftTime.text = COCLocalization.L.MSG_CloseZero;
		SetUIStatus(false);
		mData.curStatus = 2;
		lblLeftNum.text = COCLocalization.L.MSG_EmpireGift;
	}

	/// <summary>
	/// Used when the countdown has run out; stores curStatus 3.
	/// </summary>
	void ChangeToCloseData()
	{
		lblLeftTime.color = Color.red;
		mCurStatus = CurStatus.close;
		lblLeftTime.text = COCLocalization.L.MSG_CloseData;
		SetUIStatus(false);
		mData.curStatus = 3;
		lblLeftNum.text = COCLocalization.L.MSG_EmpireGift;
	}
	
	
	public  void ChangeToAlreadyGet()
	{
		lblLeftTime.color = Color.green;
		mCurStatus = CurStatus.alreadyGet;
		lblLeftTime.text = COCLocalization.L.TK_AleadyGetReward;
		SetUIStatus(false);
		mData.curStatus = 1;
	}

	void SetUIStatus(bool enabled)
	{
		// Grayscale 0 shows normal colours and 1 greys out both the item icon child and the get
		// button.
		UIWidget itemIconWidget = this.transform.Find("ItemRoot/1-item-icon").GetComponent<UIWidget>();
		float grayScale = enabled ? 0.0f : 1.0f;
		itemIconWidget.grayScale = grayScale;
		btnGet.grayScale = grayScale;
	}
}
