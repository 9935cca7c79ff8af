/*
 * Fills the training info popup for one object id, as either a magic panel or a soldier panel.
 * Init picks the branch from the id range and shows only the matching part. It then reads the
 * player's level for that id and the predefined data, and fills labels from the current level's
 * upgrade row. Each progress bar is the current value divided by the last upgrade row's value.
 * OnReturnClick hides the popup.
 */
using UnityEngine;

public class TrainingInfoUI : MonoBehaviour
{
    public UILabelEx m_lblName;
    public UISprite m_Avatar;
    public UILabel m_Cost;
    public UIFilledSprite m_CostProgress;
    public UISprite m_CostIcon;

    public UILabel m_Damage;
    public UIFilledSprite m_DamageProgress;

    public UILabel m_Hp;
    public UIFilledSprite m_HpProgress;

    public UILabel m_MovementPrefix;
    public UILabel m_Movement;
    public UIFilledSprite m_MovementProgress;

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

    public UILabel m_Intro;

    public GameObject ArmyInfoPart;

    public GameObject MagicInfoPart;

    public UILabel m_CostMagic;
    public UIFilledSprite m_CostProgressMagic;

    public UISprite m_CostIconMagic;

    public UILabel m_DamageMagic;
    public UIFilledSprite m_DamageProgressMagic;

    public UILabel m_RangePrefixMagic;
    public UILabel m_RangeValueMagic;

    public UILabel m_HousingSpacePrefixMagic;
    public UILabel m_HousingSpaceValueMagic;

    public UILabel m_TrainingTimePrefixMagic;
    public UILabel m_TrainingTimeValueMagic;

    public void Init(EFObjectID id)
    {
        // Bounds are exclusive, so TMID_None, TMID_Max and every id outside that span take the
        // soldier branch.
        if (id>EFObjectID.TMID_None && id<EFObjectID.TMID_Max)
        {
            ArmyInfoPart.SetActive(false);
            MagicInfoPart.SetActive(true);
            TemplePreData templePreData = EFUtility.GetTemplePreData();
            TemplePre templeData = templePreData.GetData(id);
            // Level is 1-based. It must be between 1 and upgradeData.Length, or the index on the
            // next line throws IndexOutOfRangeException.
            int level = XCPlayerManager.instance.Player.GetMagicLevel(id);
            TempleUpgradeData upgradeData1 = templeData.upgradeData[level - 1];
            // The last row serves as the maximum level, so each bar is the fraction of the
            // top-level value. For example, a cost of 300 against a top cost of 1200 fills 0.25.
            TempleUpgradeData upgradeData2 = templeData.upgradeData[templeData.upgradeData.Length-1];
            // The title uses the key "INTRO_<id>" plus the level, while the magic description
            // further down uses "INTRO_<id>Info".
            string msg1 = COCLocalization.L.GetString("INTRO_" + id.ToString()) + " (" + COCLocalization.L.ITT_LEVEL + level.ToString() + ")";
            m_Avatar.spriteName = templeData.iconName;
            m_Avatar.MakePixelPerfect();
            m_CostMagic.text = COCLocalization.L.ITT_TRAININGCOST+":"+upgradeData1.trainingCost.ToString();
            // Both sides are cast to int, which drops any fraction, and then to float so the
            // division is not integer division, which would give 0 for every level below the top.
            m_CostProgressMagic.fillAmount = (float)(int)upgradeData1.trainingCost / (float)(int)upgradeData2.trainingCost;
            m_CostIconMagic.spriteName = CocUIUtility.ConvertResourceType2Constant(templeData.trainingResource);
            m_CostIconMagic.MakePixelPerfect();
            string prefix;
            string msg;
            // The label and format depend on the spell. Frozen shows effectValue truncated to int
            // and passed through ConvertToString. Rage shows effectValue minus 1 as a percentage
            // with 0 decimals, so 1.3 becomes 0.3. Every other spell shows the raw value as
            // damage.
            switch (id)
            {
                case EFObjectID.TMID_Frozen:
                    prefix = COCLocalization.L.IBI_FreezeTime;
                    msg = EFUtility.ConvertToString((int)(float)upgradeData1.effectValue);
                    break;
                case EFObjectID.TMID_Rage:
                    prefix = COCLocalization.L.IBT_SpeedUp;
                    msg = Utility.ToPercentString((float)upgradeData1.effectValue - 1f, 0);
                    break;
                default:
                    prefix = COCLocalization.L.ITT_DAMAGE;
                    msg = upgradeData1.effectValue.ToString();
                    break;
            }
            m_DamageMagic.text = prefix + ":" + msg;
            // The bar always uses the raw effectValue, whatever formatting the switch chose for
            // the text.
            m_DamageProgressMagic.fillAmount = (float)upgradeData1.effectValue / (float)upgradeData2.effectValue;
            m_RangePrefixMagic.text = COCLocalization.L.IBI_RANGE + ":";
            // "F1" always prints one decimal, so a range of 3 shows as "3.0".
            m_RangeValueMagic.text = ((float)templeData.range).ToString("F1");
            m_HousingSpacePrefixMagic.text = COCLocalization.L.ITT_HOUSINGSPACE + ":";
            m_HousingSpaceValueMagic.text = templeData.housingSpace.ToString();
            m_TrainingTimePrefixMagic.text = COCLocalization.L.ITT_TRAININGTIME + ":";
            // Magic reads its time from magicTrain; the soldier branch reads from armyTrain
            // instead.
            m_TrainingTimeValueMagic.text = EFUtility.ConvertToString(EFGameManager.instance.magicTrain.GetTrainingTime(id));

            m_Intro.text = COCLocalization.L.GetString("INTRO_" + id.ToString()+"Info");
            m_lblName.text = msg1;
        }
        else
        {
            // Soldier branch, which reads avatar data and the soldier level in place of temple
            // data.
            ArmyInfoPart.SetActive(true);
            MagicInfoPart.SetActive(false);
            AvatarPredefinedData data = EFUtility.GetAvatarPredefinedData();
            AvatarBasePredefinedData avatarData = data.GetData(id);
            int level = XCPlayerManager.instance.Player.GetSoldierLevel(id);
            AvatarUpgradePredefinedData upgradeData1 = avatarData.upgradeData[level - 1];
            AvatarUpgradePredefinedData upgradeData2 = avatarData.upgradeData[avatarData.upgradeData.Length - 1];
            string msg1 = CocUIUtility.ConvertToObjectName(avatarData.id) + " (" + COCLocalization.L.ITT_LEVEL + level.ToString() + ")";
            m_Avatar.spriteName = avatarData.name;
            m_Avatar.MakePixelPerfect();
            m_Cost.text = COCLocalization.L.ITT_TRAININGCOST + ":" + upgradeData1.trainingCost.ToString();
            m_CostProgress.fillAmount = (float)(int)upgradeData1.trainingCost / (float)(int)upgradeData2.trainingCost;
            m_CostIcon.spriteName = CocUIUtility.ConvertResourceType2Constant(avatarData.trainingResource);
            m_CostIcon.MakePixelPerfect();
            m_Damage.text = COCLocalization.L.ITT_DAMAGE+":"+upgradeData1.attackValue.ToString();
            m_DamageProgress.fillAmount = (float)(int)upgradeData1.attackValue / (float)(int)upgradeData2.attackValue;
            m_Hp.text = COCLocalization.L.ITT_HP + ":" + upgradeData1.hitPoints.ToString();
            m_HpProgress.fillAmount = (float)(int)upgradeData1.hitPoints / (float)(int)upgradeData2.hitPoints;
            m_MovementPrefix.text = COCLocalization.L.ITT_MOVEMENT + ":";
            m_Movement.text = upgradeData1.movementSpeed.ToString();
            m_DamageTypePrefix.text = COCLocalization.L.ITT_DAMAGETYPE + ":";
            m_DamageTypeValue.text = CocUIUtility.ConvertDamageType(avatarData.damageType);
            m_TargetTypePrefix.text = COCLocalization.L.ITT_TARGETTYPE + ":";
            m_TargetTypeValue.text = CocUIUtility.ConvertTargetType(avatarData.targets);
            m_FavoriteTargetPrefix.text = COCLocalization.L.ITT_FAVORITETARGET + ":";
            // The damage-multiplier suffix is appended only when additionalEffect as an int is
            // above 1. A value of 1 or less adds an empty string.
            m_FavoriteTargetValue.text = CocUIUtility.ConvertFavoriteTarget(avatarData.favoriteTarget) + 
                ((int)avatarData.additionalEffect > 1 ? "(" + COCLocalization.L.ITT_DAMAGE + "X" + avatarData.additionalEffect + ")" : string.Empty);
            m_HousingSpacePrefix.text = COCLocalization.L.ITT_HOUSINGSPACE + ":";
            m_HousingSpaceValue.text = avatarData.housingSpace.ToString();
            m_TrainingTimePrefix.text = COCLocalization.L.ITT_TRAININGTIME + ":";
            m_TrainingTimeValue.text = EFUtility.ConvertToString (EFGameManager.instance.armyTrain.GetTrainingTime(id));

            // Soldiers use "INTRO_<id>" as the description, with no "Info" suffix.
            m_Intro.text = COCLocalization.L.GetString("INTRO_" + id.ToString());
            m_lblName.text = msg1;
        }
    }
    /// <summary>
    /// This only deactivates the GameObject. The labels keep their text until Init runs again.
    /// </summary>
    public void OnReturnClick()
    {
        this.gameObject.SetActive(false);
    }
}
