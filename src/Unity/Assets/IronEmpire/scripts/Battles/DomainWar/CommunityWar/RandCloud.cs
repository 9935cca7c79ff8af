using UnityEngine;

/// <summary>
/// 地图上飘动的云：Begin时把子节点的云随机摆在地图范围内，之后各自以随机速度向右飘，飘出右边界后从左边界重新进入
/// </summary>
public class RandCloud : MonoBehaviour
{
    public float m_MinSpeed = 5f;
    public float m_MaxSpeed = 20f;

    private Transform[] mClouds;
    private float[] mSpeeds;
    private float mWidth;
    private float mHeight;

    public void Begin(float width, float height)
    {
        mWidth = width;
        mHeight = height;
        Transform tsf = transform;
        int count = tsf.childCount;
        mClouds = new Transform[count];
        mSpeeds = new float[count];
        for (int i = 0; i < count; i++)
        {
            Transform cloud = mClouds[i] = tsf.GetChild(i);
            cloud.localPosition = new Vector3(Random.Range(-0.5f, 0.5f) * width, Random.Range(-0.5f, 0.5f) * height, cloud.localPosition.z);
            mSpeeds[i] = Random.Range(m_MinSpeed, m_MaxSpeed);
        }
    }

    void Update()
    {
        if (mClouds == null)
            return;

        float half = mWidth * 0.5f;
        float delta = Time.deltaTime;
        for (int i = 0; i < mClouds.Length; i++)
        {
            Vector3 pos = mClouds[i].localPosition;
            pos.x += mSpeeds[i] * delta;
            if (pos.x > half)
            {
                pos.x = -half;
                pos.y = Random.Range(-0.5f, 0.5f) * mHeight;
            }
            mClouds[i].localPosition = pos;
        }
    }
}
