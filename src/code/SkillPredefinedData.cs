/*
 * Gathers tuning for ten skills in one asset and returns it as the shared base type, keyed by
 * skill ID. The lookup uses a dictionary filled on the first GetData call. To reach skill-specific
 * fields, the result must be cast to its concrete type.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillPredefinedData : ScriptableObject
{
    public AuroraPredefinedData aurora;
    public EarthShatteringPredefinedData earthShattering;
    public FireStormPredefinedData fireStorm;
    public IceBallPredefinedData iceBall;
    public TornadoPredefinedData tornado;
    public FireRainPredefinedData fireRain;
    public ShockWavePredefinedData shockWave;
    public IceMountainPredefData iceMountain;
	public ChainLightningPredefData chainLightning;
	public HarpyTornadoPredefinedData harpTornado;

    private Dictionary<EFSkillID, SkillBasePredefinedData> mDict;

    public SkillBasePredefinedData GetData(EFSkillID skillID)
    {
        if (null == mDict)
        {
            // Built once, so the dictionary keeps the objects that the fields held at first use.
            mDict = new Dictionary<EFSkillID, SkillBasePredefinedData>();
            mDict.Add(EFSkillID.Aurora, aurora);
            mDict.Add(EFSkillID.EarthShattering, earthShattering);
            mDict.Add(EFSkillID.FireStorm, fireStorm);
            mDict.Add(EFSkillID.IceBall, iceBall);
            mDict.Add(EFSkillID.Tornado, tornado);

            mDict.Add(EFSkillID.FireRain, fireRain);
            mDict.Add(EFSkillID.ShockWave, shockWave);
            mDict.Add(EFSkillID.IceMountain, iceMountain);
			mDict.Add(EFSkillID.ChainLightning, chainLightning);
			mDict.Add(EFSkillID.HarpTornado, harpTornado);
        }

        // Any skill ID outside the ten mapped here returns null.
        if (!mDict.ContainsKey(skillID))
        {
            return null;
        }

        return mDict[skillID];
    }
}
