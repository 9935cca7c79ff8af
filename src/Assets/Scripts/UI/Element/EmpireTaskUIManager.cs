/*
 * Empty MonoBehaviour whose Start and Update hooks do nothing.
 */
using UnityEngine;

public class EmpireTaskUIManager : MonoBehaviour
{
	void Start()
  {
		
	}
	
	void Update()
  {
		
	}
}
