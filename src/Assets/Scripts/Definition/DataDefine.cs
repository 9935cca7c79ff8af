/*
 * Enums for the single/multiplayer data mode, state-machine message IDs, bugle IDs and the kinds
 * of discount or production-boost events.
 */
using UnityEngine;

public enum DataType
{
	Singleplayer = 0,
	Multiplayer = 1,
}

public enum EFMessageID
{
	MSG_RESERVED_Enter = 0,
	MSG_RESERVED_Exit = 1,
	MSG_RESERVED_Update = 2,
	MSG_RESERVED_SetState = 3,

	MSG_ChangeState = 4,
	MSG_Attack = 5,

	MSG_BoardcastDestroy = 6,
	MSG_ShockBack = 7,
    MSG_Ice = 8,
    /// <summary>
    /// Shares value 0 with MSG_RESERVED_Enter, so a switch cannot list both as separate cases.
    /// </summary>
    MSG_Initialize = MSG_RESERVED_Enter,	// 进入状态
}

public enum EFBugleID
{
    GLID_Common = 1000,
    GLID_Empire = 1001,
    GLID_Colorful = 1002,
    GLID_Dynamic = 1003,
}

[System.Serializable]
public enum DiscountEventType
{
    ArmyCostDiscount = 0,
    MagicCostDiscount,
    HeroRecoverDiscount,
    ChallengeDiscount,
    ArmyUpDiscount,
    MagicUpDiscount,
    ShopGemDiscount,
    ShopRedDiscount,
    ShopMedalDiscount,
	GoldProductUp,
	FoodProductUp,
    EmpireGiftDiscount,
}
