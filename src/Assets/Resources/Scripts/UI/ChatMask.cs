/*
 * Loading mask that activates at once but reveals its graphics only after m_Delay seconds. Hide
 * turns off the graphics and the mask and stops the pending reveal. Calling Show while the mask is
 * already active neither restarts the delay nor reveals the graphics early.
 */
using UnityEngine;
using System.Collections;

public class ChatMask : MonoBehaviour
{
    public GameObject[] m_Graphics;
    public Transform m_LoadingSign;
    public float m_Delay = 1.5f;

    private float mTime;

    void Awake()
    {
    }

    public void Show(string msg = null)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            StartCoroutine(ShowGraphics());
        }
    }

    IEnumerator ShowGraphics()
    {
        yield return new WaitForSeconds(m_Delay);
        foreach (GameObject go in m_Graphics)
        {
            go.SetActive(true);
        }
    }

    public void Hide()
    {
        if (gameObject.activeSelf)
        {
            foreach (GameObject go in m_Graphics)
            {
                go.SetActive(false);
            }

            gameObject.SetActive(false);
            StopAllCoroutines();
        }
    }

    public bool IsActive
    {
        get
        {
            return gameObject.activeSelf;
        }
    }

    /// <summary>
    /// Uses unscaled real time, so the sign keeps turning 30 degrees every 0.1 seconds even when
    /// the time scale is zero.
    /// </summary>
    void Update()
    {
        float curTime = Time.realtimeSinceStartup;
        if (curTime - mTime > 0.1f)
        {
            m_LoadingSign.Rotate(0, 0, -30);
            mTime = curTime;
        }
    }
}
