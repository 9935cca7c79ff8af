/*
 * Lottery window with three panels, content, detail and send, and one of them shown at a time.
 * Start fills the content grid with 30 cards. OpenLotteryDetail rebuilds 30 detail rows on each
 * call. The send panel shows the allowed ranges from redBoxLimit, with x..y for the box count and
 * z..w for the gem count. Send Now is enabled only when both entered values fall inside their
 * ranges. The two values start at 0, so the button stays disabled unless both ranges include 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILotteryMachine : MonoBehaviour {
    public GameObject lotteryCardPrefab;
    public GameObject lotteryDetailPrefab;
    public UIGrid     gridParent;
    public UIGrid     gridDetailParent;
    public GameObject contentPart;
    public GameObject detailPart;
    public GameObject sendPart;

    public UILabelEx        lblGiftNum;
    public UILabelEx        lblGemCount;

    public UIButtonEx       btnSendNow;
    public BoxCollider      cldSendNow;
    WorseInt                mBoxNum         = 0; 
    WorseInt                mGemCount       = 0;

    private List<UILotteryCard> mLotteryCard     = new List<UILotteryCard>();
    private List<UILotteryDetail> mLotteryDetail = new List<UILotteryDetail>();

    void Awake () {
	
	}
	
	// Use this for initialization
	void Start () {

        // Clears any earlier cards first; the list is empty on the first start.
        for (int i = 0; i < mLotteryCard.Count; ++i)
        {
            Destroy(mLotteryCard[i].gameObject);
        }
        mLotteryCard.Clear();
        
        // The card count is fixed at 30.
        for (int i = 0; i < 30; ++i)
        {
            GameObject obj = (GameObject)Instantiate(lotteryCardPrefab);
            obj.transform.parent = gridParent.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            UILotteryCard card           = obj.GetComponent<UILotteryCard>();
            card.InitLotteryCard(this);
            mLotteryCard.Add(card);
        }

        // Asks the grid to lay out the new cards.
        gridParent.repositionNow = true;

        contentPart.gameObject.SetActive(true);
        detailPart.gameObject.SetActive(false);
        sendPart.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
	    
	}

    public void OpenLotteryDetail()
    {
        // Old rows are destroyed first, so repeated opens do not pile up rows.
        for (int i = 0; i < mLotteryDetail.Count; ++i)
        {
            Destroy(mLotteryDetail[i].gameObject);
        }
        mLotteryDetail.Clear();

        for (int i = 0; i < 30; ++i)
        {
            GameObject obj = (GameObject)Instantiate(lotteryDetailPrefab);
            obj.transform.parent = gridDetailParent.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            UILotteryDetail card = obj.GetComponent<UILotteryDetail>();
            // Each row gets its index from 0 to 29, which sets its background colour.
            card.InitLotteryDetail(this, i);
            mLotteryDetail.Add(card);
        }

        gridDetailParent.repositionNow = true;

        contentPart.gameObject.SetActive(false);
        detailPart.gameObject.SetActive(true);
    }

    void CheckSendNowButtonStatus()
    {
        bool enable = true;
        // Both counts must lie inside their inclusive ranges. With x = 1 and y = 10, a box count
        // of 0 or 11 disables the button.
        if (mBoxNum < GameSettingAssets.Instance.redBoxLimit.x || mBoxNum > GameSettingAssets.Instance.redBoxLimit.y)
            enable = false;
        if (mGemCount < GameSettingAssets.Instance.redBoxLimit.z || mGemCount > GameSettingAssets.Instance.redBoxLimit.w)
            enable = false;

        if (enable)
        {
            // The button's look and its collider change together, so a disabled button also takes
            // no clicks.
            btnSendNow.Enable();
            cldSendNow.enabled = true;
        }
        else
        {
            btnSendNow.Disable();
            cldSendNow.enabled = false;
        }
    }


    void OnClickClose()
    {
        gameObject.SetActive(false);
    }

    void OnClickBack()
    {
        contentPart.gameObject.SetActive(true);
        detailPart.gameObject.SetActive(false);
        sendPart.gameObject.SetActive(false);
    }

    void OnClickSend()
    {
        // The labels show the allowed ranges before the panel opens. The button state is then
        // checked with the current values.
        lblGiftNum.text = string.Format(COCLocalization.L.FLT_LotteryNum, GameSettingAssets.Instance.redBoxLimit.x, GameSettingAssets.Instance.redBoxLimit.y );
        lblGemCount.text = string.Format(COCLocalization.L.FLT_LotteryCount, GameSettingAssets.Instance.redBoxLimit.z, GameSettingAssets.Instance.redBoxLimit.w);

        contentPart.gameObject.SetActive(false);
        detailPart.gameObject.SetActive(false);
        sendPart.gameObject.SetActive(true);
        CheckSendNowButtonStatus();
    }

    void OnSubmitNum(string input)
    {
        // Convert.ToInt32 throws on non-numeric text and returns 0 for null.
        int value = System.Convert.ToInt32(input);
        // An out-of-range value shows a red tip and keeps the previous value.
        if (value < GameSettingAssets.Instance.redBoxLimit.x || value > GameSettingAssets.Instance.redBoxLimit.y)
        {
            EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.FLT_InputNumError, GameSettingAssets.Instance.redBoxLimit.x, GameSettingAssets.Instance.redBoxLimit.y), Color.red);
            return;
        }

        mBoxNum = value;
        CheckSendNowButtonStatus();
    }

    void OnSubmitGemCount(string input)
    {
        int value = System.Convert.ToInt32(input);
        if (value < GameSettingAssets.Instance.redBoxLimit.z || value > GameSettingAssets.Instance.redBoxLimit.w)
        {
            EFGlobal.instance.popupTips.PushTip(string.Format(COCLocalization.L.FLT_InputNumError, GameSettingAssets.Instance.redBoxLimit.z, GameSettingAssets.Instance.redBoxLimit.w), Color.red);
            return;
        }

        mGemCount = value;
        CheckSendNowButtonStatus();
    }

    void OnSubmitMessage(string input)
    {

    }

    void OnClickSendNow()
    {

    }
}
