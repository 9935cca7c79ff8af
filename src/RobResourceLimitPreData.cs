/*
 * A Unity ScriptableObject asset holding an array of float limit percentages.
 */
using UnityEngine;

public class RobResourceLimitPreData : ScriptableObject {
	public float[] limitPercents;
}
