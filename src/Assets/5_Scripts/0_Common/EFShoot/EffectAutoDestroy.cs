/*
 * Timed cleanup for particle effects. After stopTime seconds every child ParticleEmitter stops
 * emitting, and destoryAddTime seconds after that the object is destroyed.
 */
using UnityEngine;

public class EffectAutoDestroy : MonoBehaviour
{
	public float stopTime = 5.0f;
	public float destoryAddTime = 10.0f;
	private float time;
	private bool isStopEmit;
	// Use this for initialization
	void Start ()
	{
		time = 0.0f;
		isStopEmit = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		time += Time.deltaTime;
		if (!isStopEmit)
		{
			if (time > stopTime)
			{
				ParticleEmitter[] emitters = base.gameObject.GetComponentsInChildren<ParticleEmitter>();
				foreach(ParticleEmitter emitter in emitters)
				{
					emitter.emit = false;
				}
				isStopEmit = true;
			}
		}
		else
		{
			if (time > destoryAddTime + stopTime)
			{
				GameObject.Destroy(base.gameObject);
			}
		}
	}
}
