/*
 * One suit bonus: an EConfig.Attrs attribute and the float value added for it.
 */
using ValvaTix;
using System;
using UnityEngine;

[Serializable]
public class SuitItemBonus
{
    public EConfig.Attrs att;
    public CWorseFloat val = 0;
}
