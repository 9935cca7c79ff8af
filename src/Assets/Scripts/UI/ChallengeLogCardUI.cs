/*
 * Fills one challenge log row with the attacker's and defender's names, servers, unions, stars and
 * battle age. Rows alternate style by index, and style 2 marks rows that involve the local player.
 */
using UnityEngine;

public class ChallengeLogCardUI : EmpireDetailCardUI
{
    // Content
    public UILabelEx mAttackName;
    public UISprite mAttackEmpireIcon;
    public UILabel mAttackEmpireName;
    public UILabelEx mAttackServerName;
    public GameObject mAttackEmpirePart;

    public UILabelEx mDefenceName;
    public UISprite mDefenceEmpireIcon;
    public UILabel mDefenceEmpireName;
    public UILabelEx mDefenceServerName;
    public GameObject mDefenceEmpirePart;

    // Result
    public UISprite[] mStar;

    public UILabelEx mTime;

    ChallengeLogData mData;

    public void Init(EmpireAndRankUI root, ChallengeLogData data, int index)
    {
        mData = data;
        mAttackName.text = mData.attackName;
        mAttackServerName.text = EFUtility.GetServerName(mData.attackServerID);

        // A union flag of -1 means no union and hides that side's union part.
        if (mData.attackUnionFlag != -1)
        {
            mAttackEmpirePart.SetActive(true);
            mAttackEmpireIcon.spriteName = "ES" + mData.attackUnionFlag;
            mAttackEmpireName.text = mData.attackUnionName;
        }
        else
        {
            mAttackEmpirePart.SetActive(false);
        }

        mDefenceName.text = mData.defenceName;
        mDefenceServerName.text = EFUtility.GetServerName(mData.defenceServerID);

        if (mData.defenceUnionFlag != -1)
        {
            mDefenceEmpirePart.SetActive(true);
            mDefenceEmpireIcon.spriteName = "ES" + mData.defenceUnionFlag;
            mDefenceEmpireName.text = mData.defenceUnionName;
        }
        else
        {
            mDefenceEmpirePart.SetActive(false);
        }

        // Hides every star, then lights as many as the star count, ignoring any beyond the array.
        for (int i = 0; i < mStar.Length; i++)
        {
            mStar[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < mData.star; i++)
        {
            if (i < mStar.Length)
            {
                mStar[i].gameObject.SetActive(true);
            }
        }

        int style = index % 2;
        // Style 2 overrides the parity style when the local player is the attacker or the
        // defender.
        if (data.attackID == XCPlayerManager.instance.Player.GUID || data.defenceID == XCPlayerManager.instance.Player.GUID)
        {
            style = 2;
        }
        SetStyle(style);

        int timeDs = (int)(EFGlobal.ServerTimeStamp - data.time);

        // Ages under 5 show the right-now text instead of a converted duration.
        mTime.text = timeDs < 5 ? COCLocalization.L.CT_RIGHTNOW : EFUtility.ConvertToString(timeDs);
    }
}
