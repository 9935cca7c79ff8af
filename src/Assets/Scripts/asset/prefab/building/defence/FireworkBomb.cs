/*
 * After the base trap attack, plays a firework explosion here.
 */
using ValvaTix;

public class FireworkBomb : TrapBase
{   
    public override void AttackDelegate()
    {
        base.AttackDelegate();
        XCEffectManager.instance.FireworkExplo(transform.position);
    }
}
