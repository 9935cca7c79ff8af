/*
 * Shows the detail popup for one single-player stage, where the player picks Normal or Hard
 * difficulty and launches an attack. Show creates the popup and calls Init, which asks A for the
 * highest difficulty the stage allows and passes the choice to _Select. _Select fills in the
 * title, tabs, gold, food and loot list, and stores the packed stage and difficulty in _idx_dif.
 * Select (tab clicks) and Attack later read that packed value back. Before starting the battle,
 * Attack checks the unlock rules, energy, army and bag space again.
 */
using UnityEngine;

public class SinglePlayDetail : CocUIBase
{
    public UILabel m_Title;

    public UILabel m_Gold;

    public UILabel m_Food;

    public UIGrid m_Loots;

    public Tab m_TabNormal;

    public Tab m_TabHard;

    /// <summary>
    /// Creates the popup under parent and places it at z -30. It then initializes it for stage
    /// index and the requested difficulty dif, where 0 is Normal and 1 is Hard.
    /// </summary>
    public static void Show(int index, int dif, Transform parent)
    {
        var c_UI = CocUIUtility.CreateUI<SinglePlayDetail>(null, parent);
        c_UI.transform.localPosition = new Vector3(0f, 0f, -30f);
        c_UI.Init(index, dif);
    }

    /// <summary>
    /// Holds the RuntimeSingle.Pack value of the selected stage and difficulty, or -1 while nothing
    /// valid is selected; Attack treats any negative value as no selection.
    /// </summary>
    private WorseInt _idx_dif;

    private void Init(int index, int dif)
    {
        // Starts at -1, so an early Close still leaves Attack with a value it rejects.
        _idx_dif = -1;
        Open(false);
        var instance = SinglePlayData.Instance;
        var stages = instance.Stages;
        if (index < 0 || index >= stages.Length)
        {
            Close(true);
            return;
        }
        var c_Stage = stages[index];
        var ns = c_Stage.Normal.Star;
        var hs = c_Stage.Hard.Star;
        var c_Tab = m_TabHard;
        // decision is -1 when the stage is locked, 0 when only Normal is allowed, and 1 when Hard
        // is allowed too; any other result closes the popup.
        int decision = A(stages, index, ns, hs, false);
        if (decision >= 0 && decision <= 1)
        {
            // When Hard is not allowed, the Hard tab shows the lock icon.
            Utility.SetSpriteName(c_Tab.m_Icon, (decision == 0) ? "Lock" : "ITEM_GeneralRing");
            // Clamps the requested difficulty to the allowed one; for example, dif 1 with decision
            // 0 opens on Normal.
            _Select(c_Stage, index, Mathf.Min(dif, decision), ns, hs);
            return;
        }
        Close(true);
    }

    /// <summary>
    /// Maps a loot rate to a label text: 5000 or more, 3000 to 4999, 1001 to 2999, and 1000 or less
    /// each get a different string.
    /// </summary>
    string _PropDesc(int v)
    {
        if (v >= 5000)
        {
            return COCLocalization.L.IBT_LP0;
        }
        if (v >= 3000)
        {
            return COCLocalization.L.IBT_NORMAL;
        }
        if (v > 1000)
        {
            return COCLocalization.L.IBT_LP2;
        }
        return COCLocalization.L.IBT_LP3;
    }

    /// <summary>
    /// Colors one difficulty tab as highlighted (light) or dimmed. The first star sprites are
    /// filled, with starg as the green channel, and the rest up to three are grey, so star is
    /// expected to be 0 to 3 and m_Stars to hold at least three sprites.
    /// </summary>
    void _SetTab(Tab tab, bool light, int star, float starg)
    {
        if (light)
        {
            Color c = Color.white;
            tab.m_Back.color = new Color(0.9019608f, 0.9019608f, 0.9019608f);
            tab.m_Name.color = c;
            tab.m_Icon.color = c;
            for (int i = 0; i < star; i++)
            {
                tab.m_Stars[i].color = new Color(1f, starg, 0f);
            }
            for (int i = star; i < 3; i++)
            {
                tab.m_Stars[i].color = new Color(0.522f, 0.522f, 0.522f);
            }
        }
        else
        {
            Color c = new Color(0.7f, 0.7f, 0.7f);
            tab.m_Back.color = new Color(0.5882353f, 0.5882353f, 0.5882353f);
            tab.m_Name.color = c;
            tab.m_Icon.color = c;
            for (int i = 0; i < star; i++)
            {
                tab.m_Stars[i].color = new Color(0.8f, starg * 0.8f, 0f);
            }
            for (int i = star; i < 3; i++)
            {
                tab.m_Stars[i].color = new Color(0.422f, 0.422f, 0.422f);
            }
        }
    }

    void _Select(SinglePlayData.Stage stage, int index, int dif, int ns, int hs)
    {
        var c_Name = COCLocalization.L.GetString("SSN_" + index.ToString());
        SinglePlayData.Challenge c_Challenge = null;
        int star;
        // Stores the selection both here and in the save data as the last played stage.
        int pak = RuntimeSingle.Pack(index, dif);
        _idx_dif = pak;
        XCSaveDataManager.LastPlayedStage = pak;
        switch (dif)
        {
            case 0:
                _SetTab(m_TabNormal, true, ns, 0.847f);
                _SetTab(m_TabHard, false, hs, 0.475f);
                m_Title.text = c_Name + " " + COCLocalization.L.IBT_NORMAL;
                c_Challenge = stage.Normal;
                star = ns;
                break;
            case 1:
                _SetTab(m_TabNormal, false, ns, 0.847f);
                _SetTab(m_TabHard, true, hs, 0.475f);
                m_Title.text = c_Name + " " + COCLocalization.L.IBT_HARD;
                c_Challenge = stage.Hard;
                star = hs;
                break;
            default:
                Close(true);
                return;
        }
        // A stage that was already played pays a reduced share of its gold, based on the stars
        // earned. For example, 1000 gold with 2 stars gives 1000 / 4 = 250, and a star count
        // outside 0 to 3 gives 0.
        int gold = (int)c_Challenge.Gold;
        if (c_Challenge.IsPlayed)
        {
            switch (star)
            {
                case 0:
                    gold /= 2;
                    break;
                case 1:
                    gold /= 3;
                    break;
                case 2:
                    gold /= 4;
                    break;
                case 3:
                    gold /= 5;
                    break;
                default:
                    gold = 0;
                    break;
            }
        }
        m_Gold.text = gold.ToString();
        m_Food.text = c_Challenge.Food.ToString();
        var c_dtf1 = m_Loots.transform;
        // Clears the old loot items before adding new ones, so switching tabs does not stack
        // entries; Reposition then lays out the new children.
        Utility.ClearChildren(c_dtf1);
        foreach (var now in c_Challenge.Loots)
        {
            UIUniItem.Create(c_dtf1).Setup(now.Code, _PropDesc(now.Rate));
        }
        m_Loots.Reposition();
    }

    /// <summary>
    /// Starts the battle for the stored selection, or closes or prompts at the first check that
    /// fails.
    /// </summary>
    void Attack()
    {
        int dif;
        if ((int)_idx_dif < 0)
        {
            Close(true);
            return;
        }
        int now = RuntimeSingle.Unpack(_idx_dif, out dif);
        var instance = SinglePlayData.Instance;
        var c_Stage = instance.Stages[now];
        // Checks again that the stored difficulty is still allowed, since A's result is the
        // highest difficulty permitted.
        if (A(instance.Stages, now, c_Stage.Normal.Star, c_Stage.Hard.Star, false) < dif)
        {
            Close(true);
            return;
        }
        if (instance.CurrentEnergy <= 0)
        {
            BattleChooseUI.BuyEnergyDialog();
            Close(true);
            return;
        }
        if (!EFCamera.instance.buildSceneManager.HasArmy)
        {
            EFGlobal.instance.popupTips.PushTipDefault(COCLocalization.L.SCM_NOARMY);
            Close(true);
            return;
        }
        var instance2 = XCSingletonManager.Instance.Singleton<XCItemDataManager>();
        if (instance2.IsFull)
        {
            // When the bag is full, the dialog result goes to _ContinueAttack, so the attack
            // continues only if the player confirms.
            DialogUI.InitComplexR(new DialogUI.deResult(_ContinueAttack), COCLocalization.L.ITEM_BagFullHint);
            return;
        }
        _ContinueAttack(true);
    }

    /// <summary>
    /// Handles a tab click, picking the difficulty from the sender's name: "N" is Normal, "H" is
    /// Hard, and any other name is ignored.
    /// </summary>
    void Select(GameObject sender)
    {
        int dif;
        int now = RuntimeSingle.Unpack(_idx_dif, out dif);
        switch (sender.name)
        {
            case "N":
                dif = 0;
                break;
            case "H":
                dif = 1;
                break;
            default:
                return;
        }
        var instance = SinglePlayData.Instance;
        var c_Stage = instance.Stages[now];
        // Passes showErr as true, so a refused choice shows a tip explaining why, and the current
        // selection stays as it was.
        var decision = A(instance.Stages, now, c_Stage.Normal.Star, c_Stage.Hard.Star, true);
        if (decision >= 0 && decision <= 1 && dif <= decision)
        {
            _Select(c_Stage, now, dif, c_Stage.Normal.Star, c_Stage.Hard.Star);
        }
    }

    protected override void OnCloseComplete()
    {
        // Destroys the popup after its close finishes, so each Show creates a new instance.
        base.OnCloseComplete();
        Destroy(gameObject);
    }

    /// <summary>
    /// c is the player's answer or true. On false nothing happens; otherwise the battle type and
    /// packed selection are handed to the game manager, and the energy request is made inside the
    /// fade callback.
    /// </summary>
    void _ContinueAttack(bool c)
    {
        if (!c)
        {
            return;
        }
        var instance = EFGameManager.instance;
        instance.battleType = EFGameManager.BattleType.LocalBattle;
        instance.single = _idx_dif;
        CloudFadeUI.FadeIn(delegate
        {
            new ValvaTix.EvtRequestEnergyData();
        });
    }

    /// <summary>
    /// Removes each literal two-character backslash-n sequence rather than real newline characters.
    /// </summary>
    static string _NoNL(string s)
    {
        return s.Replace("\\n", string.Empty);
    }

    static void _UnlockLevelTip(int level)
    {
        PopupTips.Push(_NoNL(string.Format(COCLocalization.L.GetString("IBT_UNLOCKTIP"), level)));
    }

    /// <summary>
    /// Serializable, so each tab's sprites and label can be assigned in the inspector.
    /// </summary>
    [System.Serializable]
    public class Tab
    {
        public UISprite m_Back;

        public UISprite m_Icon;

        public UILabel m_Name;

        public UISprite[] m_Stars;
    }

    /// <summary>
    /// Returns the highest difficulty allowed for stage idx, checked in this order. An out-of-range
    /// index, a town center below the Normal requirement, or no Normal stars on the previous stage
    /// gives -1. No Hard stars on the previous stage, fewer than 3 Normal stars (ns) on this stage,
    /// or a town center below the Hard requirement gives 0. Otherwise it returns 1. When showErr is
    /// set, the failing check pushes a tip.
    /// </summary>
    internal static int A(SinglePlayData.Stage[] stages, int idx, int ns, int hs, bool showErr)
    {
        if (idx < 0 || idx >= stages.Length)
        {
            return -1;
        }
        int c_TCLV = XCBuildSceneManager.MyTowncenterLevel;
        var c_Stage = stages[idx];
        if (c_TCLV < (int)c_Stage.Normal.TownCenter)
        {
            if (showErr)
            {
                _UnlockLevelTip((int)c_Stage.Normal.TownCenter);
            }
            return -1;
        }
        if (idx > 0 && stages[idx - 1].Normal.Star == 0)
        {
            if (showErr)
            {
                PopupTips.Push(_NoNL(COCLocalization.L.IBT_FINISHLAST));
            }
            return -1;
        }
        if (idx > 0 && stages[idx - 1].Hard.Star == 0)
        {
            if (showErr)
            {
                PopupTips.Push(_NoNL(COCLocalization.L.IBT_FINISHLAST));
            }
            return 0;
        }
        if (ns != 3)
        {
            if (showErr)
            {
                PopupTips.Push(COCLocalization.L.IBT_N3);
            }
            return 0;
        }
        if (c_TCLV < (int)c_Stage.Hard.TownCenter)
        {
            if (showErr)
            {
                _UnlockLevelTip((int)c_Stage.Hard.TownCenter);
            }
            return 0;
        }
        return 1;
    }
}
