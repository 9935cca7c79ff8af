/*
 * A resource-collecting building whose upgrade completion defers entirely to its base class.
 */
using UnityEngine;

public class GoldMine : ResourceCollector
{
    public GoldMine()
    {
    }

    protected override void CompleteUpgrade()
    {
        base.CompleteUpgrade();
    }
}
