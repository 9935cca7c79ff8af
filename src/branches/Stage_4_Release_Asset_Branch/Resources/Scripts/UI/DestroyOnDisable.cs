/*
 * Destroys its GameObject whenever this component is disabled or deactivated.
 */
using UnityEngine;

public class DestroyOnDisable : MonoBehaviour
{
    void OnDisable()
    {
        GameObject.Destroy(gameObject);
    }
}
