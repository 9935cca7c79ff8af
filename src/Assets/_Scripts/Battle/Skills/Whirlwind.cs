/*
 * Skill exposing attack value, range and chance from serialized fields; its setup, Init,
 * TriggerCheck and Trigger bodies are empty, and the overrides do not call the base versions.
 */
using UnityEngine;

[RequireComponent(typeof(ProbTrigger))]
[System.Serializable]
public class Whirlwind : EFSkill
{
    [SerializeField]
    protected WorseInt mAttackValue;
    [SerializeField]
    protected WorseFloat mAttackRange;
    [SerializeField]
    protected WorseFloat mProbability;

    protected ProbTrigger mProbTrigger;

	public int attackValue
	{
		get { return mAttackValue; }
	}
	public float attackRange
	{
		get { return mAttackRange; }
	}
	public float probability
	{
		get { return mProbability; }
	}

    protected override void InitWithPredefinedData()
    {
    }

    public override void Init(Hero hero)
    {
    }

    public void TriggerCheck()
    {
    }

    public override void Trigger()
    {
    }
    
}
