namespace ValvaTix.Event
{
    /// <summary>
    /// 各类对象ID的分界（不含）
    /// </summary>
    public enum EFObjectBaseID
    {
        HERO = EFObjectID.HID_Begin,        // 英雄ID下界
        NPCHERO = EFObjectID.HID_End,       // 英雄ID上界，之后为NPC英雄等
    }
}
