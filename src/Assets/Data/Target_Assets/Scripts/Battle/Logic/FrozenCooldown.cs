/*
 * Counts a cooldown down on each logic update and reports state 1 once it runs out. When it
 * expires, it sends a Seek state message with the unit's uid as both sender and target.
 */
namespace ValvaTix
{
    public sealed class FrozenCooldown : AbstractLogicObject
    {
        private float _cd;
        private int _uid;
        
        public FrozenCooldown(int uid, float cd)
        {
            _uid = uid;
            _cd = cd;
        }

        public override int LogicState
        {
            get { return _cd > 0f ? 0 : 1; }
        }

        public override void UpdateLogic()
        {
            // The decrement and the test happen in one expression. With cd 0.5 and 0.02-second
            // frames, the message fires after about 25 updates.
            if ((_cd -= UnityEngine.Time.deltaTime) <= 0f)
            {
                MessageRouter.instance.SendSetStateMessage(EFStateID.STATE_Seek, _uid, _uid);
            }
        }
    }
}
