/*
 * After the base trap attack, plays the bomb hit effect here.
 */
using ValvaTix;

public class Bomb : TrapBase
{   
    public override void AttackDelegate()
    {
        base.AttackDelegate();
        XCEffectManager.instance.EffectBombHit(transform.position);
    }
}
