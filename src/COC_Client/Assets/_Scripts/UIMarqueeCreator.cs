/*
 * When the marquee setting is on and no UIAssistedText instance exists yet, Start instantiates the
 * prefab under rootUIMarquee, then sets its local position to z -10 and its scale to one after
 * parenting.
 */
using UnityEngine;

public class UIMarqueeCreator : MonoBehaviour
{
    public Transform rootUIMarquee;
    void Start()
    {
        if (GameSettingAssets.Instance.showMarquee)
        {
            if (null == UIAssistedText.sInstance)
            {
                UIAssistedText instance = GameObject.Instantiate(LocalData<PrefabAssets>.Instance.prefabAssistedText);
                instance.transform.parent = rootUIMarquee;
                instance.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -10f);
                instance.transform.localScale = UnityEngine.Vector3.one;
            }
        }
    }
}
