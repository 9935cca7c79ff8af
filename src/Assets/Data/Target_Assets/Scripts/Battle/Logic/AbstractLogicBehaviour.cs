/*
 * Base for MonoBehaviours that run as logic objects. Clearing one destroys its whole GameObject.
 */
using UnityEngine;

namespace ValvaTix
{
    public abstract class AbstractLogicBehaviour : MonoBehaviour, ILogicObject
    {
        int ILogicObject.MangerIndex { get; set; }

        public virtual int LogicState
        {
            // Unity's overloaded comparison makes a destroyed component equal null, so the state
            // reads 1 once the object is gone.
            get { return this != null ? 0 : 1; }
        }

        public abstract void UpdateLogic();

        public virtual void OnLogicClear()
        {
            Destroy(gameObject);
        }
    }
}
