/*
 * Shows one combat pop-up at a time above a hero (miss, critical, bonus or free text) and queues
 * any further requests. SetFightTips only enqueues a FightTips record. Each frame, Update checks
 * whether the current pop-up is hidden and, if so, dequeues at most one record and hands it to
 * DoFightTips. DoFightTips builds the UI on first use, picks the matching child part, fills its
 * label and activates it. UpdateWorldPos keeps the pop-up at the object's position, raised by the
 * stored offset.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Holds the arguments for one DoFightTips call until the current pop-up is no longer active.
/// </summary>
class FightTips
{
    public HeroFightTips.FightTipType type;
    public float yOffset;
    public int value;
    public string message;
}

public  sealed class HeroFightTips : EFObjectUI
{

    public enum FightTipType
    {
        miss = 0,
        crtical,
        AttackHeroUp,
        AttackArmyUp ,
        AttackFormUp,
        message,
        AttUp
    }

    GameObject displayObject;
    GameObject miss, critical, attackUp,msg;

    Queue<FightTips> mBufferList = new Queue<FightTips>();


    UILabelEx attackUpLabel, messageLabel;

    public void SetFightTips(FightTipType type, float yOffset, int value = 0, string message="")
    {
        FightTips fight = new FightTips();
        fight.type = type;
        fight.yOffset = yOffset;
        fight.value = value;
        fight.message = message;
        mBufferList.Enqueue(fight);
    }

    protected override void Update()
    {
        base.Update();
        
        // 如果当前显示, 排队!
        if ( displayObject != null)
            {
                if( !displayObject.activeSelf)
                    RunCheckBuffer();
            }
        else
        {
            RunCheckBuffer();
        }
    }


    public void DoFightTips(FightTipType type, float yOffset, int value= 0,string message = "")
    {
        // A direct call made while a pop-up is active is dropped, not queued; SetFightTips is the
        // path that shows it later.
        if (displayObject != null && displayObject.activeSelf)
        {
            return;
        }
        if (mObjectUI == null)
        {
            InitObjectUI(ObjectUIType.FightTips);

            var ui = mObjectUI.ui.transform.Find("root");
            // FindPart hides each part as it is found, so after setup only the part chosen below
            // is made visible.
            miss = FindPart(ui, "ftMiss");
            critical = FindPart(ui, "ftCritcal");
            attackUp = FindPart(ui,"ftAttackUp");
            msg = FindPart(ui, "ftMessage");

            attackUpLabel = FindLabelPart(attackUp, "lblAttUp");
            messageLabel = FindLabelPart(msg, "lblMessage");

        }

        // These are set before the switch, so an unknown type still raises the flag and moves the
        // offset while showing nothing.
        mActiveNextFrame = true;
        mYOffset = yOffset;
        switch (type)
        {
            case FightTipType.miss:
                displayObject = miss;
                break;
            case FightTipType.crtical:
                displayObject = critical;
                // Shows the localised critical text followed by the value; for example, a value of
                // 120 appends " 120".
                displayObject.GetComponent<UILabelEx>().text = COCLocalization.L.HM_Crtical + " " + value;
                break;
            // 英雄属性加成
            case FightTipType.AttackHeroUp:
                displayObject = attackUp;
                attackUpLabel.text = COCLocalization.L.IBT_PVPHeroAddition;
                break;
            //军队属性,
            case FightTipType.AttackArmyUp:
                displayObject = attackUp;
                attackUpLabel.text = COCLocalization.L.IBT_PVPArmyAddition;
                break;
            case FightTipType.AttackFormUp:
                displayObject = attackUp;
                attackUpLabel.text = COCLocalization.L.IBT_PVPFormAddition;
                break;
            case FightTipType.message:
                displayObject = msg;
                messageLabel.text = message;
                break;
            case FightTipType.AttUp:
                displayObject = attackUp;
                attackUpLabel.text = message;
                break;
            default:
                return;
        }

        displayObject.SetActive(true);
    }

    static GameObject FindPart(Transform root,string name)
    {
        var go = root.Find(name).gameObject;
        go.SetActive(false);
        return go;
    }

    static UILabelEx FindLabelPart(GameObject root, string name)
    {
        Transform label = root.transform.Find(name);
        return label.GetComponent<UILabelEx>();
    }

    /// <summary>
    /// Dequeues at most one record per call, so queued pop-ups appear one after another as each
    /// previous one goes inactive.
    /// </summary>
    void RunCheckBuffer()
    {
        if (mBufferList.Count > 0)
        {
            FightTips fightTips = mBufferList.Dequeue();
            DoFightTips(fightTips.type, fightTips.yOffset, fightTips.value, fightTips.message);
        }
    }
	
	
	protected override void UpdateWorldPos() {
		mPos = transform.position;
        mPos.y += mYOffset;
	}	
}
