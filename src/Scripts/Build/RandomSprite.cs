/*
 * Gives a tk2dSprite a random "broken" sprite chosen by footprint area. An area up to 25 draws
 * from the small set, 26 to 81 from the medium set and anything larger from the large set. Medium
 * footprints that draw broken3 or broken4 are scaled down to 0.8.
 */
using UnityEngine;

public class RandomSprite : MonoBehaviour
{
    private static readonly string[] large = {
		        "broken3",
		        "broken4"};
    private static readonly string[] median = {
                 "broken1",
                 "broken2",
                 "broken3",
                 "broken4",
                 "broken5"
		};
    private static readonly string[] small = {
                "broken2",
                "broken5"
		};

    private tk2dSprite animSprite;

    public void Init(int width, int height)
    {
        string[] array = null;
        int size_ = width * height;
        // For example, 5x5 gives 25 and the small set, 9x9 gives 81 and the medium set, and 10x9
        // gives 90 and the large set.
        if (size_ <= 25)
        {
            array = small;
        }
        else if (size_ > 25 && size_ <= 81)
        {
            array = median;
            
        }
        else
        {
            array = large;
        }
        animSprite = gameObject.GetComponent<tk2dSprite>();
        if (array == null || animSprite == null)
            return;

        // The integer Random.Range excludes its upper bound, so every name in the chosen set can
        // be picked.
        int index = UnityEngine.Random.Range(0, array.Length);
        string spriteName = array[index];
        animSprite.spriteId = animSprite.GetSpriteIdByName(spriteName);

        if (size_ > 25 && size_ <= 81)
        {
            if (spriteName.Equals("broken3") || spriteName.Equals("broken4"))
            {
                transform.localScale = Vector3.one*0.8f;
            }
        }
    }
}
