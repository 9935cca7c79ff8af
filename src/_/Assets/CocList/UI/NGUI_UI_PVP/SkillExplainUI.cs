/*
 * Fills a skill explanation panel. Init stores a close callback and sets the localized skill name,
 * row captions and description. It then looks up the skill's predefined data and its entry for the
 * given level, and writes a probability and a range, sometimes with a hit count, into the labels.
 * The switch picks the concrete data type for each skill ID, and skills without a case leave both
 * numbers at zero. OnClickClose hands control back through the callback saved by Init, so Init
 * must run before a close click.
 */
using UnityEngine;

public class SkillExplainUI : MonoBehaviour
{
    public UILabelEx skillName;
    public UILabelEx attackValuePre;
    public UILabelEx attackValuePost;
    public UILabelEx attackRangePre;
    public UILabelEx attackRangePost;
    public UILabel skillDesc;
    public UISprite skillIcon;

    public delegate void OnClose();
    /// <summary>
    /// Set only by Init, and holds the caller's handler until the panel is closed.
    /// </summary>
    protected OnClose OnCloseEvent = null;

    /// <summary>
    /// Text keys are built from the enum name. For Aurora the name key is "HM_Aurora", the
    /// description key is "HM_AuroraDesc" and the sprite is "V2-Skill-Aurora".
    /// </summary>
    public void Init(EFSkillID skillID, int level, OnClose evt)
    {
        OnCloseEvent = evt;
        skillName.text = COCLocalization.L.GetString("HM_" + skillID);
        attackValuePre.text = COCLocalization.L.IBI_Probably;
        attackRangePre.text = COCLocalization.L.IBI_RANGE;

        SkillBasePredefinedData baseData = EFUtility.GetSkillPreData().GetData(skillID);
        // These stay at 0 for a skill without a case below or with a missing upgrade entry, so the
        // labels then read "0".
        float probability = 0;
        float range = 0;
        float attackCount = 0;
        switch (skillID)
        {
            case EFSkillID.Aurora:
                {
                    AuroraPredefinedData data = baseData as AuroraPredefinedData;
                    AuroraUpgradePredefinedData upgradeData = data.GetUpgradeData(level);
                    if (data != null && upgradeData != null)
                    {
                        // Probability grows linearly with level: probability 10 and upProbability
                        // 2 at level 3 give 10 + 2 * 3 = 16.
                        probability = upgradeData.probability + upgradeData.upProbability * level;
                        range = upgradeData.attackRange;
                    }
                }
                break;
            case EFSkillID.EarthShattering:
                {
                    EarthShatteringPredefinedData data = baseData as EarthShatteringPredefinedData;
                    EarthShatteringUpgradePredefinedData upgradeData = data.GetUpgradeData(level);
                    if (data != null && upgradeData != null)
                    {
                        probability = upgradeData.probability + upgradeData.upProbability * level;
                        range = upgradeData.attackRange;
                        attackCount = upgradeData.attackCount;
                    }
                }
                break;
            case EFSkillID.FireStorm:
                {
                    FireStormPredefinedData data = baseData as FireStormPredefinedData;
                    FireStormUpgradePredefinedData upgradeData = data.GetUpgradeData(level);
                    if (data != null && upgradeData != null)
                    {
                        probability = upgradeData.probability + upgradeData.upProbability * level;
                        // For this skill the range comes from the base data instead of the level
                        // entry, so it does not change with level.
                        range = data.attackRange;
                    }
                }
                break;
            case EFSkillID.IceBall:
                {
                    IceBallPredefinedData data = baseData as IceBallPredefinedData;
                    IceBallUpgradePredefinedData upgradeData = data.GetUpgradeData(level);
                    if (data != null && upgradeData != null)
                    {
                        probability = upgradeData.probability + upgradeData.upProbability * level;
                        range = upgradeData.attackRange;
                        attackCount = upgradeData.attackCount;
                    }
                }
                break;
            case EFSkillID.Tornado:
                {
                    TornadoPredefinedData data = baseData as TornadoPredefinedData;
                    TornadoUpgradePredefinedData upgradeData = data.GetUpgradeData(level);
                    if (data != null && upgradeData != null)
                    {
                        probability = upgradeData.probability + upgradeData.upProbability * level;
                        range = upgradeData.attackRange;
                    }
                }
                break;
            case EFSkillID.IceMountain:
                {
                    IceMountainPredefData data = baseData as IceMountainPredefData;
                    IceMountainUpgradePredefData upgradeData = data.GetUpgradeData(level);
                    if (data != null && upgradeData != null)
                    {
                        probability = upgradeData.probability + upgradeData.upProbability * level;
                        // As with FireStorm, the range here is read from the base data and does
                        // not depend on level.
                        range = data.attackRange;
                    }
                }
                break;
            case EFSkillID.ChainLightning:
                {
                    ChainLightningPredefData data = baseData as ChainLightningPredefData;
                    ChainLightningUpgradePredefData upgradeData = data.GetUpgradeData(level);
                    if (data != null && upgradeData != null)
                    {
                        probability = upgradeData.probability + upgradeData.upProbability * level;
                        // For chain lightning the range row shows the light count from the upgrade
                        // entry instead of a distance.
                        range = upgradeData.lightCount;
                    }
                }
                break;
            default:
                break;
        }
        attackValuePost.text = probability.ToString();
        attackRangePost.text = range.ToString();
        // Only EarthShattering and IceBall set attackCount, so only they add a multiplier. For
        // example, range 3 with count 4 shows "3 x 4".
        if (attackCount > 0)
        {
            attackRangePost.text = attackRangePost.text + " x " + attackCount;
        }

        skillDesc.text = COCLocalization.L.GetString("HM_" + skillID + "Desc");
        skillIcon.spriteName = "V2-Skill-" + skillID;
        // Resizes the sprite to the new image's native size after its name changes.
        skillIcon.MakePixelPerfect();

    }

    void OnClickClose()
    {
        // Calls the handler that was passed to Init.
        OnCloseEvent();
    }
}
