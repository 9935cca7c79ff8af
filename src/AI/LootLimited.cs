/*
 * Time-limited loot entry whose cooldown is configured as days, hours and minutes.
 */
using System;
using UnityEngine;

[Serializable]
public class LootLimited
{
    public string name;
    public string item_code;

    public int dayTime;
    public int hourTime;
    public int minuteTime;

    
    /// <summary>
    /// Total cooldown in seconds: 1 day, 2 hours and 30 minutes give 86400 + 7200 + 1800 = 95400.
    /// </summary>
    public int CoolTime {
        get
        {
            int result = dayTime * 86400;
            result +=  hourTime  * 3600;
            result += minuteTime * 60;
            return result;
        }
    }
            
    
}
