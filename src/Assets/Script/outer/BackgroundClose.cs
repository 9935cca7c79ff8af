/*
 * On press down, not release, sends methodName as a message to CloseTarget; nothing happens if no
 * target is set.
 */
using UnityEngine;

public class BackgroundClose : MonoBehaviour {
    public GameObject CloseTarget;
    public string methodName;

    private void OnPress(bool isPress)
    {
        if (isPress && CloseTarget != null)
        {
            CloseTarget.SendMessage(methodName);
        }
    }
}
