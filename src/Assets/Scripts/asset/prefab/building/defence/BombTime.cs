/*
 * Timed trap that plays the bomb hit effect after attacking.
 */
using ValvaTix;

public class BombTime : TrapTime
{    
    public override void AttackDelegate()
    {
        base.AttackDelegate();
        XCEffectManager.instance.EffectBombHit(transform.position);
    }
}
