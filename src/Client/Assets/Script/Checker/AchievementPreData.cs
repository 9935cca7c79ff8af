/*
 * Holds achievement definitions loaded from a data asset and tracks each one's progress. Each
 * achievement has three steps, with thresholds in completeValue. TouchedStep counts the steps
 * whose threshold has been reached, and CompletedStep counts the steps already claimed. The update
 * methods change the raw value and then set IsDirty. The IsDirty setter advances TouchedStep and,
 * when it moves, raises sClaimableCount and refreshes the UI. Ids 9 and 15 pack one 10-bit counter
 * per step into the raw value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using COCLocalization;
using ValvaTix;


/// <summary>
/// Serialized id, thresholds and rewards, plus progress fields that are not serialized and are
/// reset by Init.
/// </summary>
[Serializable]
public class AchievementBasePreData
{
    [SerializeField]
    private CWorseInt mId = 1;

    public CWorseInt[] completeValue = { 1, 2, 3 };

    public CWorseInt[] rewardExp = { 1, 2, 3 };
    public CWorseInt[] rewardGem = { 1, 2, 3 };
    [NonSerialized]
    private WorseInt mCurrentValue = 0;
    [NonSerialized]
    public WorseInt TouchedStep = 0;
    [NonSerialized]
    public WorseInt CompletedStep = 0;
    [NonSerialized]
    private string mName;
    [NonSerialized]
    private string[] mDescription;

    /// <summary>
    /// 未领取奖励情况下，仅仅是数据变更就会变为脏。
    /// </summary>
    /// <value>
    /// If this value is <c>true</c> this instance is dirty;
    /// otherwise, <c>false</c>.
    /// </value>
    [NonSerialized]
    private bool mIsDirty;

    [NonSerialized]
    public bool mIsChecked;

    public int Id
    {
        get
        {
            return mId;
        }
    }

    public string Name
    {
        get
        {
            if (null == mName)
            {
                mName = L.GetString("AM_NAME_" + mId);
            }
            return mName;
        }
    }

    public string GetDescription(int step)
    {
        // Builds every step's text on the first call and caches it. Ids 9 and 15 add a second,
        // per-step format argument.
        if (null == mDescription)
        {
            mDescription = new string[completeValue.Length];
            switch (Id)
            {
                default:
                    for (int i = 0; i != mDescription.Length; ++i)
                    {
                        mDescription[i] = string.Format(L.GetString("AM_DESC_" + mId), completeValue[i]);
                    }
                    break;
                case 9:
                    mDescription[0] = string.Format(
                        L.GetString("AM_DESC_9"), completeValue[0], 3);
                    mDescription[1] = string.Format(
                        L.GetString("AM_DESC_9"), completeValue[1], 5);
                    mDescription[2] = string.Format(
                        L.GetString("AM_DESC_9"), completeValue[2], 10);
                    break;
                case 15:
                    mDescription[0] = string.Format(
                        L.GetString("AM_DESC_15"), completeValue[0], L.ITEM_Quality3);
                    mDescription[1] = string.Format(
                        L.GetString("AM_DESC_15"), completeValue[1], L.ITEM_Quality4);
                    mDescription[2] = string.Format(
                        L.GetString("AM_DESC_15"), completeValue[2], L.ITEM_Quality5);
                    break;
            }
        }
        // A step outside the array returns an empty string instead of throwing.
        if (step < 0 || step >= mDescription.Length)
            return string.Empty;
        else
            return mDescription[step];
    }

    public int CurrentValue
    {
        get
        {
            switch (Id)
            {
                // The shown value is the counter of the current step. With CompletedStep 1, pos is
                // 10, so bits 10-19 are returned.
                case 9:
                case 15:
                    {
                        int pos = (int)CompletedStep * 10;
                        return ((int)mCurrentValue >> pos) & 0x3ff;
                    }
                default:
                    return mCurrentValue;
            }
        }
    }

    public int RawCurrentValue
    {
        get { return mCurrentValue; }
        set { mCurrentValue = value; }
    }



    public bool IsDirty
    {
        get
        {
            return mIsDirty;
        }
        set
        {
            mIsDirty = value;
            // Only assigning true with fewer than three touched steps can count a newly reached
            // step.
            if (value && TouchedStep < 3 && UpdateTouchedStep())
            {
                ++AchievementPreData.sClaimableCount;
                // The count rises even without a manager; the popup and UI refresh happen only
                // when one exists.
                if (BrareVioManager.instance != null)
                {
                    EFGlobal.instance.popupAchievement.Play(this);
                    BrareVioManager.instance.buildUI.UpdateAchievementAndTaskClaimable();
                }
            }
        }
    }
    /// <summary>
    /// 该成就进度是否向前推进了
    /// </summary>
    /// <returns></returns>
    public bool UpdateTouchedStep()
    {
        WorseInt touched = TouchedStep;
        int complete = CompletedStep;
      
        switch (Id)
        {
            case 9:
            case 15:
                // Packed ids advance at most one step per call. With CompletedStep 0 and the
                // counter at completeValue[0], TouchedStep becomes 1.
                if (complete < 3 && CurrentValue >= completeValue[complete] && touched <= complete)
                {
                    touched = complete + 1;
                    TouchedStep = touched;
                    return true;
                }

                break;
            default:
                // Scans from the highest step down, so one call can skip steps. With thresholds 1,
                // 2, 3, TouchedStep 0 and value 3, idx 2 matches and TouchedStep becomes 3.
                for (int idx = 2; idx >= touched; idx--)
                {
                    if (mCurrentValue >= completeValue[idx])
                    {
                        touched = idx + 1;
                        TouchedStep = touched;
                        return true;
                    }
                }
                break;
        }
        // When no new step is reached, TouchedStep is raised so it is not left below
        // CompletedStep.
        if (touched < complete)
        {
            TouchedStep = complete;
        }
        return false;
    }

    public void Init()
    {
        mCurrentValue = 0;
        TouchedStep = 0;
        CompletedStep = 0;
        // Assigning false skips the claimable-count logic in the setter.
        IsDirty = false;
        mIsChecked = false;
    }
}

public class AchievementPreData : ScriptableObject
{
    // 成就ID：玩家经验等级（AM_DESC_17、AM_DESC_18）
    public enum Type
    {
        Level = 17,
        TownHallLv = 18,
    }

    public static AchievementPreData sInstance = null;

    public AchievementBasePreData[] data;
    private Dictionary<int, AchievementBasePreData> mDictAchievementPreData;
    /// <summary>
    /// The IsDirty setter raises this by one per newly touched step; Init resets it to zero.
    /// </summary>
    public static int sClaimableCount = 0;

    public static AchievementBasePreData GetData(int id)
    {
        AchievementBasePreData result;
        // Requires Init to have run. An unknown id returns null.
        if (sInstance.mDictAchievementPreData.TryGetValue(id, out result))
            return result;
        else
            return null;
    }

    /// <summary>
    /// Loads the Achievement asset, rebuilds the id map and resets every entry's progress. If two
    /// entries share an id, the later one wins.
    /// </summary>
    public static void Init()
    {
        sInstance = GameDataLoader.Load<AchievementPreData>("Achievement");
        if (null == sInstance.mDictAchievementPreData)
        {
            sInstance.mDictAchievementPreData = new Dictionary<int, AchievementBasePreData>();
        }
        else
            sInstance.mDictAchievementPreData.Clear();
        foreach (AchievementBasePreData achievement in sInstance.data)
        {
            achievement.Init();
            sInstance.mDictAchievementPreData[achievement.Id] = achievement;
        }
        sClaimableCount = 0;
    }

    public static void UpdateAchievement(int id, int addValue)
    {
        AchievementBasePreData step = GetData(id);
        step.RawCurrentValue += addValue;
        step.IsDirty = true;
    }

    public static void UpdateAchievementMax(int id, int maxValue)
    {
        AchievementBasePreData step = GetData(id);
        // Only a larger maxValue replaces the value and marks the entry dirty, so the highest
        // value is kept.
        if ( step.CurrentValue < maxValue)
        {
            step.RawCurrentValue= maxValue;
            step.IsDirty = true;
        }
    }

    public static void UpdateAchievementSpecial(int id, int step, int maxValue = 0)
    {
        AchievementBasePreData obj = GetData(id);
        // step selects which 10-bit counter to change.
        if (step < 0 || step >= 3)
            throw new ArgumentOutOfRangeException();
        switch (id)
        {
            case 9:
                // Step 2 gives offset 20, so bits 20-29 are read.
                int offset = step * 10;
                int v = (obj.RawCurrentValue >> offset) & 0x3ff;
                // The counter stops at 0x3ff so it never spills into the next step's bits.
                if (v < 0x3ff)
                    ++v;
                // Clears this step's bits and writes the counter there. For example, counter 4 at
                // step 1 sets bits 10-19 to 4 and leaves the other steps unchanged.
                obj.RawCurrentValue = (v << offset) | (obj.RawCurrentValue & ~(0x3ff << offset));
                obj.IsDirty = true;
                break;
            case 15:
                int offset15 = step * 10;
                int v15 = (obj.RawCurrentValue >> offset15) & 0x3ff;
                // Id 15 stores a maximum rather than a count. It is replaced only when maxValue is
                // larger and below 0x3ff.
                if (v15 < maxValue && maxValue < 0x3ff)
                {
                    v15 = maxValue;
                    obj.RawCurrentValue = (v15 << offset15) | (obj.RawCurrentValue & ~(0x3ff << offset15));
                    obj.IsDirty = true;
                }
                break;
            default:
                // Any id other than 9 or 15 throws.
                throw new ArgumentException();
        }
    }
}
