/*
 * Base for every item config, holding quality, sprite, code, stack limit, description and marquee.
 * ItemType throws NotImplementedException here, so each subclass that is asked for its type must
 * override it.
 */
using ValvaTix;
using System;
using UnityEngine;

[Serializable]
public class ItemConfig : IConfig
{
    public virtual Type ItemType
    {
        get
        {
            throw new NotImplementedException("You must override the function.");
        }
    }

    public EConfig.QType quality;
    [IgnoreField]
    public string name;
    public string sprite;
    public string item_code;
    public CWorseInt max_stack = 1;
    public string desc;
    public int marquee = 0;
}
