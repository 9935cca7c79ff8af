/*
 * Static holder of item-system enums and three localized text tables. Each of sProperties,
 * sLblProperties and sPropertiesPlus has 27 entries, the same number as Attrs members, and the
 * labels sit at matching positions: Attrs.iron is 12 and sProperties[12] is ITEM_GetIron, while
 * hit_rate through critcal_damage at 16 to 19 line up with the Hit, Dodge, Critcal and CritcalD
 * texts. Adding or reordering Attrs members shifts these positions, so the tables must change in
 * step with the enum.
 */
using UnityEngine;
using ValvaTix;

public static class EConfig
	{
		public enum QType
		{
			gray,
			white,
			green,
			blue,
			purple,
			orange
		}

		public enum CType
		{
			hero_exp,
			coin,
			food,
			lucky
		}

		public enum HeroClass
		{
			All,
			Centurion,
			Athena,
			Panda,
			Aphrodite,
			Spartacus,
			Artemis,
			Zeus
		}

		public enum Attrs
		{
			hp,
			hit,
			defense,
			speed,
			skill,
			exp,
			gold,
			oil,
			chat_invite,
			chat_ask,
			chat_challenge,
			chat_free,
			iron,
			change_name,
			build_time,
			hero_blood,
			hit_rate,
			dodge_rate,
			critcal_rate,
			critcal_damage,
			recall,
			spcSkill,
			attackRange,
			notif_free,
			solider,
			war_blood,
			lantern
		}

		public enum Parts
		{
			feet,
			body,
			shield,
			weapon,
			neck,
			head,
			all_equip,
			skill,
			recall
		}

		/// <summary>
		/// Strings.Empty marks attributes that have no text in this table.
		/// </summary>
		public static readonly string[] sProperties = new string[] {
			COCLocalization.L.ITEM_HP,
			COCLocalization.L.ITEM_Attack,
			COCLocalization.L.ITEM_Defense,
			COCLocalization.L.ITEM_Speed,
			Strings.Empty,
			COCLocalization.L.ITEM_Exp,
			COCLocalization.L.ITEM_GetGold,
			COCLocalization.L.ITEM_GetFood,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			COCLocalization.L.ITEM_GetIron,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			COCLocalization.L.ITEM_Hit,
			COCLocalization.L.ITEM_Dodge,
			COCLocalization.L.ITEM_Critcal,
			COCLocalization.L.ITEM_CritcalD,
			COCLocalization.L.ITEM_Recall,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
		};

		/// <summary>
		/// Label variant of the table above; skill (4) has a label here but gold and oil do not.
		/// </summary>
		public static readonly string[] sLblProperties = new string[] {
		    COCLocalization.L.ITEM_Lbl_HP,
			COCLocalization.L.ITEM_Lbl_Attack,
			COCLocalization.L.ITEM_Lbl_Defense,
			COCLocalization.L.ITEM_Lbl_Speed,
			COCLocalization.L.ITEM_Lbl_Skill,
			COCLocalization.L.ITEM_Lbl_Exp,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			COCLocalization.L.ITEM_Lbl_Hit,
			COCLocalization.L.ITEM_Lbl_Dodge,
			COCLocalization.L.ITEM_Lbl_Critcal,
			COCLocalization.L.ITEM_Lbl_CritcalD,
			COCLocalization.L.ITEM_lbl_Recall,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
		};

		/// <summary>
		/// Plus-style texts cover only hp, hit, defense, skill and hit_rate through critcal_damage;
		/// every other position is empty.
		/// </summary>
		public static readonly string[] sPropertiesPlus = new string[] {
			COCLocalization.L.HM_HP,
			COCLocalization.L.HM_Attack,
			COCLocalization.L.HM_Defence,
			Strings.Empty,
			COCLocalization.L.HM_SkillValue,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			COCLocalization.L.HM_Hit,
			COCLocalization.L.HM_Dodge,
			COCLocalization.L.HM_Critcal,
			COCLocalization.L.HM_CritcalD,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
			Strings.Empty,
		};

		public enum SkillTrigType
		{
			Manual,
			Auto,
			Passive
		}

		public enum SkillType
		{
			Metro,
			Kill,
			Cure,
			Resist,
			Ice,
			RecallDragon,
			RecallShadow
		}
}
