/*
 * Spins this transform around its Z axis at m_Speed degrees per second, scaled by smoothed frame
 * time.
 */
using UnityEngine;

public class UISRotate : MonoBehaviour
{
    public float m_Speed;
    private Transform m_Transform;
    public void Start()
    {
        m_Transform = this.transform;
    }
    public void Update()
    {
        m_Transform.Rotate(0, 0, m_Speed * Time.smoothDeltaTime);
    }
}
