/*
 * A resource-storage building whose upgrade completion defers entirely to its base class.
 */
using UnityEngine;

public class GoldStorage : ResourceGarage
{
    public GoldStorage()
    {
    }

    protected override void CompleteUpgrade()
    {
        base.CompleteUpgrade();
    }
}
