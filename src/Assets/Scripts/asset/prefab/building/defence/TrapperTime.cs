/*
 * Derives from TrapTime rather than Trapper, so the cap of 15 does not apply.
 */
using ValvaTix;

public class TrapperTime : TrapTime
{
}
