/*
 * Floats a label up by m_Distance over m_Duration seconds, then destroys it. Init must run after
 * Awake, which caches the label and transform.
 */
using UnityEngine;

public class BubbleUpEffect : MonoBehaviour {
    public float m_Duration;
    public float m_Distance;

    float mTime;
    Transform mTransform;
    Vector3 mStartPosition;
    UILabel mLabel;

    public void Init(string text, Color color)
    {
        mLabel.text = text;
        mLabel.color = color;
        mStartPosition = mTransform.localPosition;
    }

    void Awake()
    {
        mTime = 0f;
        mTransform = transform;
        mLabel = GetComponent<UILabel>();
    }

	void LateUpdate () {
        mTime += Time.deltaTime;
        // Progress runs from 0 to 1; once past 1, the object is destroyed instead of moved.
        float factor = mTime / m_Duration;
        if (factor > 1f)
        {
            factor = 1f;
            Destroy(gameObject);
        }
        else
        {
            float y = Mathf.Lerp(mStartPosition.y, mStartPosition.y + m_Distance, factor);
            mTransform.localPosition = new Vector3(mStartPosition.x, y, mStartPosition.z);
        }
	}
}
