/*
 * Maps one quality tier to its display color; both default to white.
 */
using System;
using UnityEngine;

[Serializable]
public class ColorConfig : IConfig
{
    public string name;
    public EConfig.QType quality = EConfig.QType.white;
    public Color color = Color.white;
}
