/*
 * Fills a research detail panel for one object id, pairing each current-level value with the gain
 * the next level brings and with how far both sit toward the top level. Init takes one of two data
 * sources: ids strictly between 800 and 805 read temple data and the player's magic level, and all
 * other ids read avatar data and the soldier level. Each pair of filled sprites draws the current
 * value and the next-level value as fractions of the last level's value, so the gap between the
 * two bars is the improvement. The magic path hides the hit-point and detail sections, which only
 * the avatar path fills.
 */
using UnityEngine;

public class ResearchInfoUI : MonoBehaviour
{

    public UISprite m_Avatar;

    public UILabel m_Cost;
    public UIFilledSprite m_CostProgress;
    public UIFilledSprite m_ImproveCostProgress;
    public UISprite m_CostIcon;

    public UILabel m_Damage;
    public UIFilledSprite m_DamageProgress;
    public UIFilledSprite m_ImproveDamageProgress;

    //部队特殊信息：生命值
    public UILabel m_Hp;
    public UIFilledSprite m_HpProgress;
    public UIFilledSprite m_ImproveHpProgress;

    //部队细节信息
    public UILabel m_MovementPrefix;
    public UILabel m_MovementValue;
    public UILabel m_DamageTypePrefix;
    public UILabel m_DamageTypeValue;
    public UILabel m_TargetTypePrefix;
    public UILabel m_TargetTypeValue;
    public UILabel m_FavoriteTargetPrefix;
    public UILabel m_FavoriteTargetValue;
    public UILabel m_HousingSpacePrefix;
    public UILabel m_HousingSpaceValue;

    public UILabel m_TrainingTimePrefix;
    public UILabel m_TrainingTimeValue;
    public UISprite m_ResearchIcon;
    public UILabel m_ResearchCost;

    public UILabel m_UpgradeTimePrefix;
    public UILabel m_UpgradeTimeValue;
    public GameObject hpPart;
    public GameObject detailPart;

    /// <summary>
    /// upgradeCost is shown exactly as passed in, not looked up here. Both branches index
    /// upgradeData with level - 1, so the stored level is treated as 1-based.
    /// </summary>
    public void Init(EFObjectID id, int upgradeCost)
    {
        // Both bounds are exclusive, so only ids 801 to 804 take the magic branch.
        if ((int)id > 800 && (int)id < 805)
        {
            TemplePreData dataPreData = EFUtility.GetTemplePreData();
            TemplePre dataPre = dataPreData.GetData(id);

            //基本数据
            int level = XCPlayerManager.instance.Player.GetMagicLevel(id);
            TempleUpgradeData data = dataPre.upgradeData[level - 1];
            // The pre-increment moves level to the next level, and the clamp caps it at the last
            // entry. Example: with 5 entries and level 5, nextLevel stays 5, so nextData is the
            // same entry as data and every "+" figure reads 0.
            int nextLevel = Mathf.Clamp(++level, 1, dataPre.upgradeData.Length);
            TempleUpgradeData nextData = dataPre.upgradeData[nextLevel - 1];
            TempleUpgradeData lastData = dataPre.upgradeData[dataPre.upgradeData.Length - 1];

            m_Avatar.spriteName = dataPre.iconName;
            m_Avatar.MakePixelPerfect();

            // The text is the current cost plus the difference to the next level, so costs of 100
            // and 150 print ":100+50".
            m_Cost.text = COCLocalization.L.ITT_TRAININGCOST + ":" + data.trainingCost + "+" + (nextData.trainingCost - data.trainingCost);
            // Both bars are ratios against the top level's value. Example: 100 of a top value of
            // 400 fills 0.25, and the next level's 150 fills 0.375. The float casts keep this from
            // being integer division.
            m_CostProgress.fillAmount = ((float)data.trainingCost / (float)lastData.trainingCost);
            m_ImproveCostProgress.fillAmount = ((float)nextData.trainingCost / (float)lastData.trainingCost);
            m_CostIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(dataPre.trainingResource);
            m_CostIcon.MakePixelPerfect();

            string label;
            string text;
            // next holds only the increase, not the next level's value, so each case below prints
            // the current value plus the increase.
            float value = (float)data.effectValue;
            float next = (float)nextData.effectValue - value;
            switch (id)
            {
                case EFObjectID.TMID_Frozen:
                    {
                        label = COCLocalization.L.IBI_FreezeTime;
                        // Both numbers are truncated to int before formatting.
                        text = EFUtility.ConvertToString((int)value) + "+" + EFUtility.ConvertToString((int)next);
                        break;
                    }
                case EFObjectID.TMID_Rage:
                    {
                        label = COCLocalization.L.IBT_SpeedUp;
                        // Subtracting 1 shows only the part of the effect above a factor of 1.
                        // next is already a difference, so it is passed unchanged.
                        text = Utility.ToPercentString(value - 1f, 0) + "+" + Utility.ToPercentString(next, 0);
                        break;
                    }
                default:
                    {
                        label = COCLocalization.L.ITT_DAMAGE;
                        text = value.ToString() + "+" + next.ToString();
                        break;
                    }
            }
            m_Damage.text = label + ":" + text;
            // The bars use the raw effect values in every case, whatever the label's formatting
            // did.
            m_DamageProgress.fillAmount = ((float)data.effectValue / (float)lastData.effectValue);
            m_ImproveDamageProgress.fillAmount = ((float)nextData.effectValue / (float)lastData.effectValue);

            // The upgrade time is built from the current level's day, hour and minute fields, with
            // seconds fixed at 0.
            m_UpgradeTimeValue.text = EFUtility.ConvertToString((int)data.m_UpgradeTimeDay, (int)data.m_UpgradeTimeHour,
                (int)data.m_UpgradeTimeMinute, 0);
            m_ResearchIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(dataPre.upgradeResource);
            m_ResearchIcon.MakePixelPerfect();
            m_ResearchCost.text = upgradeCost.ToString();

            // The hit-point and detail sections are not filled in this branch, so they are hidden
            // here; the avatar branch turns them on again.
            hpPart.SetActive(false);
            detailPart.SetActive(false);
        }
        else
        {
            AvatarPredefinedData dataPreData = EFUtility.GetAvatarPredefinedData();
            AvatarBasePredefinedData dataPre = dataPreData.GetData(id);

            //基本数据
            int level = XCPlayerManager.instance.Player.GetSoldierLevel(id);
            // Same 1-based lookup and next-level clamp as in the magic branch.
            AvatarUpgradePredefinedData data = dataPre.upgradeData[level - 1];
            int nextLevel = Mathf.Clamp(++level, 1, dataPre.upgradeData.Length);
            AvatarUpgradePredefinedData nextData = dataPre.upgradeData[nextLevel - 1];
            AvatarUpgradePredefinedData lastData = dataPre.upgradeData[dataPre.upgradeData.Length - 1];

            // The avatar's name is used directly as its sprite name.
            m_Avatar.spriteName = dataPre.name;
            m_Avatar.MakePixelPerfect();

            m_Cost.text = COCLocalization.L.ITT_TRAININGCOST + ":" + data.trainingCost + "+" + (nextData.trainingCost - data.trainingCost);
            m_CostProgress.fillAmount = ((float)data.trainingCost / (float)lastData.trainingCost);
            m_ImproveCostProgress.fillAmount = ((float)nextData.trainingCost / (float)lastData.trainingCost);
            m_CostIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(dataPre.trainingResource);
            m_CostIcon.MakePixelPerfect();

            // Damage and hit points follow the same pattern as cost: current plus difference in
            // the text, and two bars scaled by the last level.
            m_Damage.text = COCLocalization.L.ITT_DAMAGE + ":" + data.attackValue + "+" + (nextData.attackValue - data.attackValue);
            m_DamageProgress.fillAmount = ((float)data.attackValue / (float)lastData.attackValue);
            m_ImproveDamageProgress.fillAmount = ((float)nextData.attackValue / (float)lastData.attackValue);

            m_Hp.text = COCLocalization.L.ITT_HP + ":" + data.hitPoints + "+" + (nextData.hitPoints - data.hitPoints);
            m_HpProgress.fillAmount = ((float)data.hitPoints / (float)lastData.hitPoints);
            m_ImproveHpProgress.fillAmount = ((float)nextData.hitPoints / (float)lastData.hitPoints);

            // Movement speed comes from the current level's entry. Damage type, targets, favorite
            // target and housing space come from the avatar's fixed data.
            m_MovementPrefix.text = COCLocalization.L.ITT_MOVEMENT + ":";
            m_MovementValue.text = data.movementSpeed.ToString();
            m_DamageTypePrefix.text = COCLocalization.L.ITT_DAMAGETYPE + ":";
            m_DamageTypeValue.text = CocUIUtility.ConvertDamageType(dataPre.damageType);
            m_TargetTypePrefix.text = COCLocalization.L.ITT_TARGETTYPE + ":";
            m_TargetTypeValue.text = CocUIUtility.ConvertTargetType(dataPre.targets);
            m_FavoriteTargetPrefix.text = COCLocalization.L.ITT_FAVORITETARGET + ":";
            m_FavoriteTargetValue.text = CocUIUtility.ConvertFavoriteTarget(dataPre.favoriteTarget);
            m_HousingSpacePrefix.text = COCLocalization.L.ITT_HOUSINGSPACE + ":";
            m_HousingSpaceValue.text = dataPre.housingSpace.ToString();

            m_TrainingTimePrefix.text = COCLocalization.L.ITT_TRAININGTIME + ":";
            // Training time is read from the base data rather than the level entry, so it does not
            // change with level.
            m_TrainingTimeValue.text = EFUtility.ConvertToString(dataPre.trainingTime); ;
            m_ResearchIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(dataPre.upgradeResource);
            m_ResearchIcon.MakePixelPerfect();
            m_ResearchCost.text = upgradeCost.ToString();

            m_UpgradeTimeValue.text = EFUtility.ConvertToString(data.upgradeTimeDay, data.upgradeTimeHour,
                data.upgradeTimeMinute, 0);

            hpPart.SetActive(true);
            detailPart.SetActive(true);
        }
    }
}
