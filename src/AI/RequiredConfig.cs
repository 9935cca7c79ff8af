/*
 * Requirement entry: an item code, with level 0 and number 1 as defaults.
 */
using System;
using UnityEngine;

[Serializable]
public class RequiredConfig : IConfig
{
    [IgnoreField]
    public string name;
    public string item_code;
    public CWorseInt level = 0;
    public CWorseInt number = 1;
}
