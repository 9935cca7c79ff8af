/*
 * Loot entry with an item code and a rate that defaults to 100; ConvertName2Code derives a code
 * from a name's suffix.
 */
using System;
using UnityEngine;

[Serializable]
public class LootConfig
{
    public static string ConvertName2Code(string name)
    {
        // Only the last underscore counts: "a_b_12" gives "12", and a name with no underscore
        // throws.
        int index = name.LastIndexOf('_');
        if (index < 0)
        {
            throw new Exception("Cannot find '_'");
        }

        return name.Substring(index+1);
    }

    [IgnoreField]
    public string name;
    public string item_code;
    public int rate = 100;   // 概率
}
