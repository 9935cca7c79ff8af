/*
 * Represents one PvP arrangement slot that a hero can be dropped into, with its formation and
 * recall-army summary. A hero is dropped either from a roster slot or from another arrangement
 * slot. Each hero's PvPPos records which arrangement slot holds it, and -1 means unplaced.
 * UpdateHeroInfo writes this slot's position into its hero, refreshes the labels and asks the
 * owning PvPHeroArrange to recheck fight status. RemoveArrange does the reverse. Clicking cycles
 * the hero's formation through the predefined PvP forms, and SetFormInfo renders that form's
 * bonuses as percentage lines.
 */
using System;
using UnityEngine;
using System.Text;
using ValvaTix;

public class HeroPvPArrange : MonoBehaviour
{

	public UISprite icon;
	public UISprite heroBG;
	public UILabel lblLevel;
	public UILabelEx lblName;
	public UILabelEx lblForm;
	public UILabelEx lblFormDesp;
	public GameObject mHeroObject;

	public HeroData mHero;
	private RecallConfig mConfig=null;
	private int mLevel;
	private int mFormID;
	private PvPHeroArrange mArrangeUI;

	/// <summary>
	/// Stays -1 until Init assigns this slot's index; this is the value written into a hero's
	/// PvPPos.
	/// </summary>
	public int mArrangePos = -1;

	public void Init(int arrangePos, PvPHeroArrange arrangeUI)
	{
		mHeroObject.SetActive(false);
		mArrangePos = arrangePos;
		mArrangeUI = arrangeUI;
	}

	private void OnDrop(GameObject goDrag)
	{
		HeroPvPSlot slot = goDrag.GetComponent<HeroPvPSlot>();
		if (slot != null)
		{
			// Only an unplaced hero may come from the roster; a hero already placed elsewhere
			// shows a tip instead.
			if (slot.mHero.PvPPos == -1)
			{
				if (mHero != null)
				{
					// The displaced hero is marked unplaced before the new hero takes its
					// position.
					mHero.PvPPos = -1;
				}
				mHero = slot.mHero;
				UpdateHeroInfo();
			}
			else
			{
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_PVP_FightTips);
			}
		}

		HeroPvPArrange arrange = goDrag.GetComponent<HeroPvPArrange>();
		if (arrange != null)
		{
			// Swaps heroes with the source slot. Each UpdateHeroInfo then writes its own slot
			// index into its new hero, and a slot left with null is cleared through RemoveArrange.
			HeroData temp = mHero;
			mHero = arrange.mHero;
			arrange.mHero = temp;
			arrange.UpdateHeroInfo();
			UpdateHeroInfo();
		}
	}

	public void UpdateHeroInfo()
	{
		if (mHero != null)
		{
			mHeroObject.SetActive(true);
			icon.spriteName = EFUtility.GetHeroIconName((EFObjectID)mHero.objectID, true);
			heroBG.spriteName = EFUtility.GetHeroColor((int)mHero.starValue);
			mHero.PvPPos = mArrangePos;
			mArrangeUI.UpdateFightStatus();
			mFormID = mHero.PvPFormID;
			SetFormInfo();

			mConfig = null;
			mLevel = 0;
			// If several items have a RecallConfig, the last one in the list wins.
			foreach (ValvaTix.Item item in mHero.equipment_list)
			{
				if (item.ItCf is RecallConfig)
				{
					mConfig = item.ItCf as RecallConfig;
					mLevel = (int)item.level;
				}
			}

			if (mConfig != null)
			{
				// The base-plus-level amount is truncated to int before scaling. For example, with
				// val 10, upgradeVal 2 and level 3 the amount is 16; a scale of 5 gives 80, which
				// drops to ArmyMax when ArmyMax is lower.
				int value = (int)(mConfig.enhance_cfgs[0].val + mConfig.enhance_cfgs[0].upgradeVal * mLevel) * (int)PvPPredefinedData.Instance.RecallScale;
				if (value > PvPPredefinedData.Instance.ArmyMax)
				{
					value = PvPPredefinedData.Instance.ArmyMax;
				}
				AvatarBasePredefinedData avatarData = EFUtility.GetAvatarPredefinedData().GetData(mConfig.objectID);
				// The label reads as the recalled unit's name, then "X", then the count.
				lblName.text = CocUIUtility.ConvertToObjectName(avatarData.id) + "X" + value;
			}
			else
			{
				lblName.text = COCLocalization.L.IBT_PVP_NONE;
			}

			lblLevel.text = mHero.level.ToString();
		}
		else
		{
			RemoveArrange();
		}
	}

	void OnClickChangeForm()
	{
		if (mHero != null)
		{
			// Wraps around, so with three forms the ID goes 0, 1, 2, 0, and the choice is stored
			// on the hero.
			mFormID++;
			if (mFormID >= PvPPredefinedData.Instance.pvpForm.Length)
			{
				mFormID = 0;
			}

			mHero.PvPFormID = mFormID;
			SetFormInfo();
		}
	}

	void SetFormInfo()
	{
		PVPForm[] forms = PvPPredefinedData.Instance.pvpForm;
		// A stored form ID beyond the table falls back to form 0 before indexing.
		if (mFormID > forms.Length - 1)
		{
			mFormID = 0;
		}
		// The localization key is the form ID name with its "FID_" prefix replaced by "IBT_".
		lblForm.text = COCLocalization.L.GetString(forms[mFormID].formID.ToString().Replace("FID_","IBT_"));
		float ratio = Shrine.GetPvpAddtionalEffect();
		StringBuilder stb = new StringBuilder();
		foreach (FormBinifit bf in forms[mFormID].benefits)
		{
			// Shown as a percent gain, so ratio 1.1 with a benefit value of 1.2 gives round(100 ×
			// 1.3) = 30.
			int value = Mathf.RoundToInt(100 * (ratio + bf.value - 1));
			switch ((EConfig.Attrs)bf.att)
			{
				case EConfig.Attrs.hp:
					stb.Append(COCLocalization.L.IBT_LifeUp);
					break;
				case EConfig.Attrs.hit:
					stb.Append(COCLocalization.L.IBT_AttackUp);
					break;
				case EConfig.Attrs.speed:
					stb.Append(COCLocalization.L.IBT_SpeedUp);
					break;
				case EConfig.Attrs.attackRange:
					stb.Append(COCLocalization.L.IBT_RangeUp);
					break;
				default:
					// Attributes without a label are skipped entirely, so no bare value is printed
					// for them.
					continue;
			}
			stb.Append(value).Append("%\n");
		}
		// Drops the trailing newline of the last line.
		lblFormDesp.text = stb.Length > 0 ? stb.ToString(0, stb.Length - 1) : string.Empty;
	}

	void OnClick()
	{
		OnClickChangeForm();
	}

	public void RemoveArrange()
	{
		if (mHero != null)
		{
			// Clearing PvPPos makes the hero available to be dropped from the roster again.
			mHero.PvPPos = -1;
			mHero = null;
		}
		mHeroObject.SetActive(false);
		mArrangeUI.UpdateFightStatus();
	}
}
