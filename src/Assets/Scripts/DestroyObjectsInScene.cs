/*
 * Destroys every loaded root object that has no Camera, together with its children, then loads the
 * Start scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DestroyObjectsInScene : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Transform[] objects = FindObjectsOfType(typeof(Transform)) as Transform[];

        foreach (Transform trans in objects)
        {
            if (trans.parent == null && trans.GetComponent<Camera>() == null)
            {
                Destroy(trans.gameObject);
            }
        }

        SceneManager.LoadScene("Start");
    }

}
