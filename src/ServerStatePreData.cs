/*
 * A Unity ScriptableObject asset holding an array of integer limit counts.
 */
using UnityEngine;

public class ServerStatePreData : ScriptableObject {
	public int[] limitCount;
}
