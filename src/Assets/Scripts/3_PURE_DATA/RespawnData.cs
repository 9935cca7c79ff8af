/*
 * Pairs an object ID with a float probability used for respawning.
 */
using UnityEngine;
using System;

[Serializable]
public class RespawnData
{
	public EFObjectID objectID;
	public float probability;
}
