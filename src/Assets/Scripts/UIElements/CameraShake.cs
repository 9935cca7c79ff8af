using UnityEngine;
using System.Collections;

public class CameraShake : MonoBehaviour
{
    public bool isShaking = false;
    public float startingShakeDistance = 0.8f,// base changes in x axis
                            decreasePercentage = 0.5f, // for sine function
                            shakeSpeed = 55.0f;
    public int numberOfShakes = 3; // loop of sine function;

    public IEnumerator Shake()
    {
        float hitTime = Time.realtimeSinceStartup; // time
        int shake = numberOfShakes;
        float shakeDistance = startingShakeDistance;
        isShaking = true;
        while (shake != 0)
        {
            float timer = (Time.realtimeSinceStartup - hitTime) * shakeSpeed;
            Vector3 pos = transform.localPosition;
            pos.x += Mathf.Sin(timer) * shakeDistance;
            transform.localPosition = pos;

            if (timer > Mathf.PI * 2) // one full sine period completed
            {
                hitTime = Time.realtimeSinceStartup;
                shakeDistance *= decreasePercentage;
                shake--;
            }
            yield return null; // wait between each loop
        }

        // return to normal position
        transform.localPosition = Vector3.zero;
        isShaking = false;
    }
}
