/*
 * Item config whose only member reports Decomposition as the item type.
 */
using ValvaTix;
using System;
using UnityEngine;

[Serializable]
public class DecompositionConfig : ItemConfig
{
    public override Type ItemType
    {
        get { return typeof(Decomposition); }
    }
}
