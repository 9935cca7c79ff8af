/*
 * Holds the daily lottery settings: how many draws are allowed per day, and a reward table whose
 * entries each carry a probability weight and the gold, oil, red, item and gem amounts they grant.
 */
using UnityEngine;

public class LotteryAssets : ScriptableObject
{
    public const string RES_NAME = "LotteryAssets";
    static LotteryAssets sInstance = null;

    public static LotteryAssets Instance
    {
        get
        {
            if (sInstance == null)
            {
                // Loads the asset named "DailyAssets", not RES_NAME, and caches it after the first
                // load that succeeds.
                sInstance = GameDataLoader.Load<LotteryAssets>("DailyAssets");
            }
            return sInstance;
        }
    }

    public CWorseInt timesPerDay;
    public LotteryConfig[] LotteryItems;

}

[System.Serializable]
public class LotteryConfig
{
    public CWorseInt Probability = 0;
    public CWorseInt gold = 0;
    public CWorseInt oil = 0;
    public CWorseInt red = 0;
    [IgnoreDefault("None")]
    public string item_code = "None";
    public CWorseInt item_num = 0;
    [IgnoreDefault(0)]
    public CWorseInt gem = 0;
}

[System.Serializable]
public class LotteryCost
{
    public Resource costType;
    public CWorseInt costNum;
}
