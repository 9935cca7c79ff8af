/*
 * On each LateUpdate, moves the panel's clip centre opposite to its grandparent's local x, so the
 * clipped area stays in place while that ancestor shifts sideways.
 */
using UnityEngine;

public class UpdatePanel : MonoBehaviour
{
    public UIPanel panel;
    void LateUpdate()
    {
        Vector4 v = panel.clipRange;
        v.x = -gameObject.transform.parent.parent.transform.localPosition.x;
        panel.clipRange = v;
    }
}
