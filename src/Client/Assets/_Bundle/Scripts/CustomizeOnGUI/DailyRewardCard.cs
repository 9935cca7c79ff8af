/*
 * Shows one reward tier of a daily task: the rank range, gem and red amounts, and reward items
 * laid out by a centered grid. SetStyle recolours the background and divider lines for alternating
 * rows or the player's own tier.
 */
using UnityEngine;
using ValvaTix;

public class DailyRewardCard : MonoBehaviour
{
    public UILabel rank;
    public UILabel gemNumber;
    public UILabel scoreNumber;
    /// <summary>
    /// Slot pool: Init hides every slot and reuses the first ones for reward items, so a tier's
    /// item list must not be longer than this array.
    /// </summary>
    public UIItemRef[] items;

    //display
    public UICenterGrid grid;

    public UISprite m_Background;
    public UISprite[] m_Line;

    protected static readonly Color oddBGColor = new Color(0.83f, 0.83f, 0.83f, 1f);
    protected static readonly Color evenBGColor = new Color(0.93f, 0.93f, 0.93f, 1f);
    protected static readonly Color oddLineColor = new Color(0.63f, 0.63f, 0.63f, 1f);
    protected static readonly Color evenLineColor = new Color(1f, 1f, 1f, 1f);

    //my rank
    protected static readonly Color myBGColor = new Color(0.486f, 0.894f, 1f, 1f);
    protected static readonly Color myLineColor = new Color(0f, 0.553f, 0.698f, 1f);

    private void Start()
    {
    }

    public void Init(DailyTaskRewardList rankData)
    {
        // All slots are hidden first so slots from an earlier, longer list don't stay visible. A
        // null rankData leaves them all hidden and keeps the old labels.
        for(int i = 0; i < items.Length; i++)
        {
            items[i].gameObject.SetActive(false);
        }

        if(rankData != null)
        {
            rank.text = string.Format(COCLocalization.L.DAILY_RankNum, rankData.startRank.ToString(), rankData.endRank.ToString());
            gemNumber.text = rankData.rewardData.gem.ToString();
            scoreNumber.text = rankData.rewardData.red.ToString();

            for(int i = 0; i < rankData.rewardData.mRewardItem.Count; i++)
            {
                items[i].useScale = true;
                items[i].mTargetZoom = 0.6f;
                items[i].useDrag = false;
                // Each slot gets a new Item built from the reward's code, level and count, shown
                // at 0.6 zoom with dragging off.
                items[i].itRef = new Item();
                items[i].itRef.item_code = rankData.rewardData.mRewardItem[i].itemCode;
                items[i].itRef.level = rankData.rewardData.mRewardItem[i].level;
                items[i].itRef.stack = rankData.rewardData.mRewardItem[i].num;
                items[i].refresh(true);
                items[i].gameObject.SetActive(true);
            }

            // Flags the grid to lay out the now-visible slots again.
            grid.repositionNow = true;
        }
    }

    /// <summary>
    /// 0 and 1 pick the even and odd row colours, and 2 picks the highlight for the player's tier;
    /// any other value changes nothing.
    /// </summary>
    public void SetStyle(int i)
    {
        switch(i)
        {
            case 0:
                m_Background.color = evenBGColor;
                foreach(var spr in m_Line)
                {
                    spr.color = evenLineColor;
                }
                break;
            case 1:
                m_Background.color = oddBGColor;
                foreach(var spr in m_Line)
                {
                    spr.color = oddLineColor;
                }
                break;
            case 2:
                m_Background.color = myBGColor;
                foreach(var spr in m_Line)
                {
                    spr.color = myLineColor;
                }
                break;
        }
    }
}
