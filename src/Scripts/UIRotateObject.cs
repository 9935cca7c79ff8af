using UnityEngine;

/// <summary>
/// 拖动时绕Y轴旋转目标（界面里的3D英雄）
/// </summary>
public class UIRotateObject : MonoBehaviour
{
    public Transform target;
    public float speed = 0.5f;

    void OnDrag(Vector2 delta)
    {
        if (target != null)
        {
            target.localRotation = Quaternion.Euler(0f, -delta.x * speed, 0f) * target.localRotation;
        }
    }
}
