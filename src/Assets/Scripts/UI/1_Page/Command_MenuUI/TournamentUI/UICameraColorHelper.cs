/*
 * Sets the camera on the same object to a black background in Awake.
 */
using UnityEngine;

public class UICameraColorHelper : MonoBehaviour 
{
    void Awake()
    {
        ReinitBackgroundColor();
    }

    private void ReinitBackgroundColor()
    {
        Camera cam = GetComponent<Camera>();
        cam.backgroundColor = Color.black;
    }
}
