/*
 * Sets how many of one building the player may own at each town-center level. Every property reads
 * the active scene's town-center level and clamps it to the table's length.
 */
using UnityEngine;
[System.Serializable]
public class BuildingCountPreData
{
    public EFObjectID objectID;
    public CWorseInt[] allowCount = new CWorseInt[] 
	{
		1,1,
        2,2,
        3,3,
        4,4,4
	};

    public int count { get { int level = EFCamera.instance.activeSceneManager.townCenter.level; level = Mathf.Clamp(level, 1, allowCount.Length); return allowCount[level - 1]; } }

    public bool isMax
    {
        get
        {
            int level = EFCamera.instance.activeSceneManager.townCenter.level;
            level = Mathf.Clamp(level, 1, allowCount.Length);
            // A run of entries that already equals the last entry also counts as max.
            return allowCount[level - 1] == allowCount[allowCount.Length - 1];
        }
    }
    public int requirement
    {
        get
        {
            int level = EFCamera.instance.activeSceneManager.townCenter.level;
            level = Mathf.Clamp(level, 1, allowCount.Length);

            // Finds the first later index with a larger allowance and returns it as a 1-based
            // level. At level 1 with the defaults, index 2 holds 2, giving 3. If no entry is
            // larger, it returns the clamped level plus one.
            for (int i = level - 1; i < allowCount.Length; ++i)
            {
                if (allowCount[level - 1] < allowCount[i])
                {
                    level = i;
                    break;
                }
            }
            return level + 1;
        }
    }
}
