/*
 * Consumable config that also carries an EConfig.SkillType for skill items.
 */
using System;
using UnityEngine;

[Serializable]
public class SkillConfig : ConsumableConfig
{
    public EConfig.SkillType skillType;
}
