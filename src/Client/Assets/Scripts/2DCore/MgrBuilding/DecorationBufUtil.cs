/*
 * Serializable data that pairs a decoration benefit's type and CWorseInt maximum value with an
 * EFDecoration.
 */
using UnityEngine;

[System.Serializable]
public class DecorationBinefit
{
    public DecorationBinefitType effectType;
    public CWorseInt maxValue;
}

[System.Serializable]
public class DecorationBinefitData
{
    public DecorationBinefit bineFit;
    
    public EFDecoration mBuild;
}
