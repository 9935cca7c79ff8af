using System;

[Serializable]
public class RecallConfig : EquipmentConfig
{
    // 回魂对象的编号
    public EFObjectID objectID;

    // 回魂道具的等级
    public WorseInt itemLevel;

    // 回魂道具对象的等级
    public CWorseInt objectLevel = 1;

    //技能CD时间 单位 小时
    public CWorseInt cooldownTime = 3;
}
