/*
 * Serializable sprite setting holding a sprite type, name and scale.
 */
using System;
using UnityEngine;

[Serializable]
public class SpriteConfig {
    public SpriteType type;
    public string name;
    public float scale;
}
