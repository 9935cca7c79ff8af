using System;
using UnityEngine;
using System.Collections.Generic;
using ValvaTix;

[Serializable]
public class EquipmentConfig : ItemConfig
{
    public override Type ItemType
    {
        get { return typeof(Equipment); }
    }

    public string equipName;

    public EConfig.Parts part = EConfig.Parts.head;

    public CWorseInt level_requirement = 0;

    public List<EConfig.HeroClass> occupation_requirements;

    public List<BenefitConfig> enhance_cfgs;

	public int PlayerLevelRequirement
	{
		get
		{
			int tiLevel = level_requirement;
			// Represants required level, exceed 1000 is location operation
			if (tiLevel >= 1000) {
				tiLevel = tiLevel % 1000;
            }
			return tiLevel;
		}
	}
    public int HeroLevelRequirement
	{
		get
		{
			int tiLevel = level_requirement;
			// Represants required level, exceed 1000 is need a hero with specific level
			if (tiLevel >= 1000) {
				tiLevel = tiLevel / 1000;
			}
			else {
				// 0 means there is no hero level checking
				tiLevel = 0;
			}
			return tiLevel;
		}
	}

    public EquipmentConfig()
    {
        occupation_requirements = new List<EConfig.HeroClass>();
    }
}
