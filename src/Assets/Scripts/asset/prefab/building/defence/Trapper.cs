/*
 * Trap that caps its attack component's maxAttackSpace at 15 after loading data.
 */
using ValvaTix;

public class Trapper : TrapBase
{
    private static readonly int MAX_ATTACK_SPACE = 15;

    override protected void InitWithPredefinedData()
    {
        base.InitWithPredefinedData();
        mAttackComponent.maxAttackSpace = MAX_ATTACK_SPACE;
    }
}
