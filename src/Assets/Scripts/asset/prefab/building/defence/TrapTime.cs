/*
 * Adds nothing of its own; all behavior comes from TrapBase.
 */
using ValvaTix;

public class TrapTime : TrapBase
{
}
