/*
 * Defines IceTower as a CannonTower that adds no behavior of its own.
 */
using UnityEngine;

public class IceTower : CannonTower
{
    /// <summary>
    /// Runs only CannonTower's parameterless constructor.
    /// </summary>
    public IceTower()
    {
    }
}
