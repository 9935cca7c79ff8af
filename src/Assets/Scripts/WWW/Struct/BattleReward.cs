/*
 * Asset holding battle reward tables and a food cap that defaults to 150000.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleReward : ScriptableObject
{
    public List<RewardData> data;
    public List<TownCenterWeight> goldWeight;

    public CWorseInt maxFood = 150000;
}
