/*
 * Serializable buff entry: a name, an EConfig.CType kind and an integer value.
 */
using System;
using UnityEngine;

[Serializable]
public class BuffConfig : IConfig
{
    public string name;
    public EConfig.CType type;
    public CWorseInt val = 0;
}
