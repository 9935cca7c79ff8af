  /*
   * Skill whose Init, Trigger and predefined-data setup are empty and do not call the base
   * versions.
   */
  using UnityEngine;
using ValvaTix;

[System.Serializable]
public class SupportCall : EFSkill
{
	[SerializeField]
	protected float mInterval;

	protected TimeTrigger mTimeTrigger;

	protected override void InitWithPredefinedData()
	{

	}

	public override void Init(Hero hero)
	{

	}

	public override void Trigger()
	{

	}
}
