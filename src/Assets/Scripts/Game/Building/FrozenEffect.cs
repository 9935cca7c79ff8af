using UnityEngine;

/// <summary>
/// 建筑冰冻效果：持续时间内给建筑模型叠加冰冻贴图，时间到后还原材质
/// </summary>
public class FrozenEffect : MonoBehaviour
{
    private float mRemain;
    private Renderer[] mRenderers;
    private Material[] mOriginals;

    public void Begin(float duration, Transform root, Texture texAdd)
    {
        if (mRemain < duration)
        {
            mRemain = duration;
        }
        if (mRenderers != null)
        {
            return;
        }

        mRenderers = root.GetComponentsInChildren<Renderer>();
        mOriginals = new Material[mRenderers.Length];
        for (int i = 0; i < mRenderers.Length; i++)
        {
            Material source = mOriginals[i] = mRenderers[i].sharedMaterial;
            if (source == null)
                continue;
            Material frozen = new Material(source);
            frozen.SetTexture("_AddTex", texAdd);
            mRenderers[i].sharedMaterial = frozen;
        }
    }

    void Update()
    {
        if (mRenderers == null)
            return;

        mRemain -= Time.deltaTime;
        if (mRemain <= 0f)
        {
            End();
        }
    }

    void OnDestroy()
    {
        if (mRenderers != null)
        {
            End();
        }
    }

    void End()
    {
        for (int i = 0; i < mRenderers.Length; i++)
        {
            Renderer r = mRenderers[i];
            if (r == null || mOriginals[i] == null)
                continue;
            Destroy(r.sharedMaterial);
            r.sharedMaterial = mOriginals[i];
        }
        mRenderers = null;
        mOriginals = null;
        mRemain = 0f;
    }
}
