/*
 * Serializable breakdown entry: an item code and a count, with name marked IgnoreField.
 */
using System;
using UnityEngine;

[Serializable]
public class BreakdownConfig : IConfig
{
    [IgnoreField]
    public string name;
    public string item_code;

    public CWorseInt number = 0;
}
