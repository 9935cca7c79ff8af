/*
 * A PvP skill button that shows a skill's icon, background colour, level and item count, and
 * tracks when it can be used. Init must run first: it caches the scene manager and the skill's
 * trigger cost. After that, Update redraws the cooldown mask each frame once the battle has
 * started. A click spends the charged value through the scene manager and triggers the skill.
 * UpdateSkillNum greys out and disables the button when no items remain.
 */
using UnityEngine;
using EZProtocol;

public class HeroPvPIcon : MonoBehaviour
{
	public UISprite icon;
	public UILabel lblLevel;
	public UILabelEx lblName;
	public UISprite heroBG;
	private SkillConfig mSkillData;
	private AvaterSkillBasePredefinedData mBaseData;
	public UIFilledSprite mask;
	public UISprite selectBG;
	private float skillCost;
	private bool HasInit;
	private XCPVPSceneManager mSceneManager;
	private bool mSkillIsReady;
	public BoxCollider mColliderBox;
	
	/// <summary>
	/// Must be called before Update or clicks do anything, because it sets mSceneManager, skillCost
	/// and HasInit.
	/// </summary>
	public void Init(SkillConfig data)
	{
		this.mSkillData = data;
		this.mBaseData = EFUtility.GetAvaterSkillPreData().GetData(data.skillType);
		// The background colour follows the skill type; the branch comparing with default()
		// matches the enum's zero value.
		if (this.mBaseData.SkillType == EConfig.SkillType.Cure)
		{
			this.heroBG.spriteName = "V2-ITEM_green";
		}
		else if (this.mBaseData.SkillType == EConfig.SkillType.Ice)
		{
			this.heroBG.spriteName = "V2-ITEM_blue";
		}
		else if (this.mBaseData.SkillType == default(EConfig.SkillType))
		{
			this.heroBG.spriteName = "V2-ITEM_purple";
		}
		else if (this.mBaseData.SkillType == EConfig.SkillType.Kill)
		{
			this.heroBG.spriteName = "V2-ITEM_gray";
		}
		else if (this.mBaseData.SkillType == EConfig.SkillType.RecallDragon)
		{
			this.heroBG.spriteName = "V2-ITEM_orange";
		}
		else if (this.mBaseData.SkillType == EConfig.SkillType.RecallShadow)
		{
			this.heroBG.spriteName = "V2-ITEM_orange";
		}
		else
		{
			this.heroBG.spriteName = "V2-ITEM_orange";
		}
		// MakePixelPerfect resizes the sprite, so the scale saved beforehand is put back to keep
		// the layout size.
		Vector3 localScale = this.icon.transform.localScale;
		this.icon.spriteName = data.sprite;
		this.icon.MakePixelPerfect();
		this.icon.transform.localScale = localScale;
		this.mask.fillAmount = 1f;
		this.lblName.text = COCLocalization.L.GetString(data.sprite) + " x" + XCItemDataManager.Instance.GetItemCount(data.item_code);
		int skillLevel = XCPlayerManager.instance.GetSkillLevel(this.mSkillData.item_code);
		this.lblLevel.text = skillLevel.ToString();
		this.HasInit = true;
		this.mSceneManager = (EFCamera.instance.activeSceneManager as XCPVPSceneManager);
		// The skill's TriggerTime is used as the charge cost that the per-type value must pass
		// before the skill is ready.
		this.skillCost = (float)this.mBaseData.TriggerTime;
		this.mSkillIsReady = false;
		this.selectBG.gameObject.SetActive(false);
		this.UpdateSkillNum();
	}

	public void UpdateAvaterSkill()
	{
		// Passive skills never get ready or update their mask here, so clicking them does nothing
		// once the battle has begun.
		if (this.mBaseData.TrigType == EConfig.SkillTrigType.Passive)
		{
			return;
		}
		float num = this.mSceneManager.avaterSkillValue[this.mBaseData.SkillType];
		// The value has to be strictly greater than the cost: with a cost of 10, a value of
		// exactly 10 is not ready.
		if (num > this.skillCost)
		{
			this.mSkillIsReady = true;
		}
		else
		{
			this.mSkillIsReady = false;
		}
		// The mask shows the part still to charge: with a cost of 10 and a value of 4, the fill is
		// 1 - 0.4 = 0.6.
		float num2 = num / this.skillCost;
		this.mask.fillAmount = 1f - num2;
	}

	private void OnClick()
	{
		this.selectBG.gameObject.SetActive(false);
		// If the skill is ready but another avatar skill has the Run status, the click is refused.
		// Otherwise UpdateAvaterSkillValue must accept the cost before the skill fires and the
		// selection highlight shows.
		if (this.mSkillIsReady)
		{
			if (this.mSceneManager.avaterSkillStatus == XCPVPSceneManager.pvpAvaterSkillStatus.Run)
			{
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_PVPSkillNotReady, Color.red);
				return;
			}
			if (this.mSceneManager.UpdateAvaterSkillValue(this.mBaseData.SkillType, this.skillCost))
			{
				this.mSceneManager.TrigAvaterSkill(this.mBaseData, this.mSkillData.item_code);
				this.selectBG.gameObject.SetActive(true);
			}
			else
			{
				EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_PVPSkillNotReady, Color.red);
			}
		}
		else if (!this.mSceneManager.isBattleStart)
		{
			EFGlobal.instance.popupTips.PushTip(COCLocalization.L.IBT_PVPStartTips, Color.red);
		}
	}

	private void Update()
	{
		if (this.HasInit && this.mSceneManager.isBattleStart)
		{
			this.UpdateAvaterSkill();
		}
	}

	public void ClearSelectIcon()
	{
		this.selectBG.gameObject.SetActive(false);
	}

	public void UpdateSkillNum()
	{
		// The count is read again here, so this can be called after items are used to refresh the
		// label and the enabled state.
		this.selectBG.gameObject.SetActive(false);
		int itemCount = XCItemDataManager.Instance.GetItemCount(this.mSkillData.item_code);
		if (itemCount < 1)
		{
			this.SetEnableIcon(false);
		}
		else
		{
			this.SetEnableIcon(true);
			this.lblName.text = COCLocalization.L.GetString(this.mSkillData.sprite) + " x" + XCItemDataManager.Instance.GetItemCount(this.mSkillData.item_code);
		}
	}

	private void SetEnableIcon(bool enable)
	{
		// Turning off the collider stops clicks, and grayscale 1 shows the disabled look.
		this.mColliderBox.enabled = enable;
		if (enable)
		{
			this.icon.grayScale = 0f;
		}
		else
		{
			this.icon.grayScale = 1f;
		}
	}
}
