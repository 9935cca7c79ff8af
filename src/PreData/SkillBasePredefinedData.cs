/*
 * Trigger and total time, shared by the skill tuning classes that derive from this class.
 */
using UnityEngine;

public class SkillBasePredefinedData
{
    public float triggerTime;
    public float totalTime;
}
