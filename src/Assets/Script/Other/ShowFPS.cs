/*
 * Counts frames and, once more than updateInterval seconds of real time have passed, writes the
 * average frame rate to the label and restarts the count.
 */
using UnityEngine;

public class ShowFPS : MonoBehaviour
{
	public UILabel label;
	float updateInterval = 1.0F;
    float lastInterval;
    int frames = 0;


    // Use this for initialization
    void Start()
    {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    // Update is called once per frame
    void Update()
    {
        ++frames;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > lastInterval + updateInterval)
        {
            // For example, 75 frames over 1.25 seconds gives 60.00.
            float fps = frames / (timeNow - lastInterval);
            if (label != null)
            {
                label.text = "FPS:  " + fps.ToString("f2");
            }
            frames = 0;
            lastInterval = timeNow;
        }
    }
}
