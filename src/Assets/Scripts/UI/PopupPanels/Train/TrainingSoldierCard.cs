/*
 * Card for one queued or buffered training entry. Init stores the owning TrainingUI, the id, slot
 * and count, looks up the housing space of one unit, and then calls UpdateData to draw the count,
 * icon and timer. Press, drag and click are forwarded to TrainingUI to start or end a continuous
 * cancel or cancel once. CalcNeedRoom spends the remaining room per unit and toggles the range
 * mask.
 */
using UnityEngine;

public class TrainingSoldierCard : MonoBehaviour{
    public UILabel m_lblCount;
    public UILabel m_RemainTime;
    public UISprite m_Icon;
    public UISlider m_Progress;
    public GameObject m_RemainTimeRoot;
    public GameObject m_BufMask;
    public GameObject m_RangeMask;

    public GameObject iconContainer;

    [System.NonSerialized]
    public bool mDestroyed = false;
	public EFObjectID mId;
	public int mCount = 0;
	public System.Guid mSlotID = System.Guid.Empty;
	public bool mIsBuffer = false;

    public bool mCanStorage = false;
    public int mCanStorageCount = 0;

    /// <summary>
    /// Housing space taken by one unit of mId, taken from temple data for magic and from avatar
    /// data otherwise.
    /// </summary>
    public int avatarRoom = 0;

	private TrainingUI mMessageReceiver;

	public void Init(TrainingUI root, EFObjectID id, string name, float progress, string remainTime, int count, System.Guid slotID, bool buffer=false){
		mMessageReceiver = root;
		mId = id;
		mDestroyed = false;

        mSlotID = slotID;

        mIsBuffer = buffer;

        mCount = count;
        if (mIsBuffer)
        {
            m_BufMask.SetActive(true);
        }else
        {
            m_BufMask.SetActive(false);
        }

        //magic
        if ((int)id > (int)EFObjectID.TMID_None && (int)id < (int)EFObjectID.TMID_Max)
        {
            // Magic icons are drawn at 0.7 scale and soldier icons at 0.75.
            iconContainer.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            TemplePre gPre = EFUtility.GetTemplePreData().GetData(id);
            avatarRoom = gPre.housingSpace;            
        }
        else
        {
            iconContainer.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
            AvatarBasePredefinedData gPre = EFUtility.GetAvatarPredefinedData().GetData(id);
            avatarRoom = gPre.housingSpace;
        }

        // mId already equals id at this point, so UpdateData skips its housing-space lookup.
        UpdateData(id, name, mSlotID, progress, remainTime, count);
	}

	public void OnPress(bool isPress)
	{
		if (isPress)
		{
			mMessageReceiver.OnBeginCancelTrain(this);
		}
		else
		{
			mMessageReceiver.OnEndCancelTrain(this.mId);
		}
	}
    public void OnDrag()
    {
        // when dragging, 'OnPress(false)' calls won't get called, so make sure the Continues tap mode stops
        mMessageReceiver.OnEndCancelTrain(this.mId);
    }

	/// <summary>
	/// Ends any continuous cancel for this id first, then cancels one entry through the owner.
	/// </summary>
	public void OnClick()
	{
		mMessageReceiver.OnEndCancelTrain(this.mId);
		mMessageReceiver.OnCancelTrain(this);
	}

	public void UpdateRemainTime(float progress, string remainTime)
	{
		// With a time string on a non-buffer card, a progress of exactly -1 hides the timer root
		// and any other value shows it. The slider and text are set either way.
		if (null != remainTime && !mIsBuffer)
		{
			if (progress == -1)
			{
				m_RemainTimeRoot.SetActive(false);
			}
			else
			{
				m_RemainTimeRoot.SetActive(true);
			}
			m_Progress.sliderValue = progress;
            m_RemainTime.text = remainTime;
		}
		else
		{
			m_RemainTimeRoot.SetActive(false);
			if (mIsBuffer)
			{
				m_RemainTime.gameObject.SetActive(false);
			}
			else
			{
				// With no time string, a negative progress shows the stopped text and anything
				// else clears the text.
				m_RemainTime.text = progress < 0 ? COCLocalization.L.ITT_STOPPED : string.Empty;
				m_RemainTime.gameObject.SetActive(true);
			}
		}
	}

	public void UpdateData(EFObjectID id, string name, System.Guid slotID, float progress, string remainTime, int count)
	{
		m_lblCount.text = "X" + count.ToString();
		m_Icon.spriteName = name;
        m_Icon.MakePixelPerfect();

        //changed
        if (mId != id)
        {
            if ((int)id > (int)EFObjectID.TMID_None && (int)id < (int)EFObjectID.TMID_Max)
            {
                TemplePre gPre = EFUtility.GetTemplePreData().GetData(id);
                avatarRoom = gPre.housingSpace;
            }
            else
            {
                AvatarBasePredefinedData gPre = EFUtility.GetAvatarPredefinedData().GetData(id);
                avatarRoom = gPre.housingSpace;
            }
        }
		mId = id;
		mSlotID = slotID;
		mCount = count;

		UpdateRemainTime(progress, remainTime);
	}

	void OnDestroy()
	{
		mDestroyed = true;
	}

	public EFObjectID GetItemId(){
		return mId;
	}

    private void UpdateCanStorageStatus(bool canStorage)
    {
        mCanStorage = canStorage;
        if (mCanStorage)
        {
            m_RangeMask.SetActive(false);
        }
        else
        {
            m_RangeMask.SetActive(true);
        }
    }

    /// <summary>
    /// Subtracts avatarRoom once per queued unit and stops right after the first unit that takes
    /// the room below zero. The mask is hidden if at least one unit fit. For example, leftRoom 5,
    /// avatarRoom 2 and mCount 4 gives 3, 1, then -1: it breaks, returns -1 and leaves mCanStorage
    /// true. With mCount 0 it returns leftRoom and the mask stays shown.
    /// </summary>
    public int CalcNeedRoom(int leftRoom)
    {
        int availableRoom = leftRoom;
        UpdateCanStorageStatus(false);
        for (int i = 0; i < mCount; ++i)
        {
            availableRoom -= avatarRoom;
            // Incremented for every unit tried, including the one that overflows.
            mCanStorageCount++;
            if (availableRoom < 0)
            {
                break;
            }
            UpdateCanStorageStatus(true);
        }
        return availableRoom;
    }
}
