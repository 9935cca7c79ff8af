/*
 * Holds sound-effect time limits: serializable name-limit pairs and runtime clip data.
 */
using System;
using UnityEngine;

[ Serializable ]
public class SELimit{
	public string	SEName;
	public float 	LimitTime;
}
	
public class SEData{
	public AudioClip clip;
	public float LimitTime;
	public float Time;
}
