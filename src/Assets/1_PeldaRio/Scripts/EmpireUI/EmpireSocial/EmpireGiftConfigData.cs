/*
 * One gift configuration: its shop ID, gem price and item count.
 */
using UnityEngine;

public class EmpireGiftConfigData
{
    public EFObjectID shopID;                 //礼物id
    public int gem;                           //需要的宝石数量
    public int count;                         //礼物数量
}
