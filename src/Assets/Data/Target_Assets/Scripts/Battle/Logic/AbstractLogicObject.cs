/*
 * Base for plain, non-Unity logic objects. LogicState stays 0 unless a subclass overrides it, and
 * clearing does nothing by default.
 */
namespace ValvaTix
{
    public abstract class AbstractLogicObject : ILogicObject
    {
        int ILogicObject.MangerIndex { get; set; }

        public virtual int LogicState
        {
            get { return 0; }
        }

        public abstract void UpdateLogic();

        public virtual void OnLogicClear()
        {
            // 默认情况：什么也不做
        }
    }
}
