/*
 * Per-quality settings: maximum level, enhancement requirement, a decompose base number and a
 * decompose requirement entry.
 */
using System;
using UnityEngine;

[Serializable]
public class QualityConfig : IConfig
{
    public EConfig.QType quality = EConfig.QType.white;
    [IgnoreField]
    public string name;
    public int max_level; 
    public RequiredConfig enhance_cfg;
    public int decompose_base;
    public RequiredConfig decompose_cfg;
}
