/*
 * A card subclass that adds nothing to GroupCardC.
 */
using UnityEngine;

public class GroupCardLC : GroupCardC
{
}
