/*
 * Plain record used by EmpireGiftData for its sender and benList entries.
 */
using UnityEngine;

public class EmpireGiftDetailData
{
    public string name;
    public int head;
    public int exp;
    public int job;
}
