/*
 * Abstract MonoBehaviour base; subclasses implement Process, returning true when handled.
 */
using UnityEngine;

public abstract class EFStateMachine : MonoBehaviour
{
	public	abstract bool	Process(EFStateID stateID, EFMessage msg);
}
