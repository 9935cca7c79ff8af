/*
 * Base for per-frame skill objects, initialised with the casting hero and skill.
 */
using UnityEngine;
using ValvaTix;

public abstract class SkillUpdater : AbstractLogicBehaviour
{
    protected Hero mHero;
    public abstract void Init(Hero hero, EFSkill skill);
}
