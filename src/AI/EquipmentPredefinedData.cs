/*
 * Serializable bundle of gold and iron costs, a rate defaulting to 1, requirement entries and
 * benefit entries.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class EquipmentPredefinedData : IConfig
{
    public string name = "1";
    public CWorseInt requiredGold = 0;
    public CWorseInt requiredIron = 0;
    public CWorseFloat rate = 1.0f;
    public List<RequiredConfig> requirements;
    public List<BenefitConfig> benefits;
}
