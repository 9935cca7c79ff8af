/*
 * A resource-collecting building whose upgrade completion defers entirely to its base class.
 */
using UnityEngine;

public class Farm : ResourceCollector
{
    public Farm()
    {
    }

    protected override void CompleteUpgrade()
    {
        base.CompleteUpgrade();
    }
}
