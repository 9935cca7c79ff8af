/*
 * Serializable benefit entry pairing an EConfig.Attrs attribute with two float values.
 */
using System;
using UnityEngine;

[Serializable]
public class BenefitConfig : IConfig
{
    public EConfig.Attrs att;
    public string name = Strings.Empty;

    // 最后的效果
    public CWorseFloat val = 0;

    // 升级基础效果
    public CWorseFloat upgradeVal = 0;
}
