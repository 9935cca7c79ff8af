/*
 * Adds a number field beside level; both default to 0.
 */
using System;
using UnityEngine;

/// <summary>
/// 扩展掉落配置，支持等级
/// </summary>
[Serializable]
public class LootExConfig : LootConfig
{
    public CWorseInt level = 0;

    public CWorseInt number = 0;
}
