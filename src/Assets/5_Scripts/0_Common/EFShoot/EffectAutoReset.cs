/*
 * Restarts its particle system from clear on enable, stops on disable.
 */
using UnityEngine;

public class EffectAutoReset : MonoBehaviour
{
	void OnEnable()
	{
		GetComponent<ParticleSystem>().Clear();
		GetComponent<ParticleSystem>().Play();
	}

	void OnDisable()
	{
		GetComponent<ParticleSystem>().Stop();
	}
}
