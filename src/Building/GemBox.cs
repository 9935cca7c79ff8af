/*
 * Defines GemBox as a ResourceGarage that adds no behavior of its own.
 */
using UnityEngine;

public class GemBox : ResourceGarage
{
    /// <summary>
    /// Runs only ResourceGarage's parameterless constructor.
    /// </summary>
    public GemBox()
    {
    }
}
