/*
 * Drives the quick-train screen, switching between a summary of every QuickTrain.Teams slot and an
 * editor for one slot. OnEnable builds the summary rows, and OnEdit builds or reuses the editor
 * around a copy of the chosen team. OnAdd, OnRemove and OnClear change only that copy, refreshing
 * the stat panel, card row and selector and marking it dirty. OnSave writes the copy back into its
 * slot and persists it, OnCancel just drops it, and OnDisable saves and destroys both views so the
 * next enable rebuilds them.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuickTrainUI : MonoBehaviour
{
    public QTTUI m_PfQTT;
    public QTTStatUI m_PfStat;
    public QTTEUI m_PfQTTE;
    public Transform m_PfQTEButtons;
    public GroupCardC m_PfCardC;
    public GroupCardCE m_PfCardCE;
    public GroupCardLTC m_PfCardLTC;
    public GroupCardD m_PfCardD;
    public TrainSelectorUI m_PfTS;
    private GameObject _rootSummary;
    private QTTUI[] _qtts;
    /// <summary>
    /// _editor is built on the first OnEdit and reused until OnDisable destroys it. It holds the
    /// working copy, its slot index and whether anything changed.
    /// </summary>
    private Editor _editor;

    private class Editor
    {
        public GameObject root;
        public bool dirty;
        public QuickTrain.Team team;
        public int index;
        public QTTEUI qtte;
        public QTTStatUI stat;
        public UISprite btnClear;
        public TrainSelectorUI selector;
    }

    internal void OnTrain(int index)
    {
        QuickTrain.Team team = QuickTrain.Teams[index];
        if (team == null)
        {
            return;
        }

        if (EFCamera.instance.buildSceneManager.BatchTrain(team.m_Groups))
            PopupTips.Push(COCLocalization.L.ITEM_ActionSuccess, Color.green); 

        // Training changes capacities and resources, so every row's train button is rechecked.
        RefreshQTTsTrainButton();
    }

    internal void OnEdit(int index)
    {
        _rootSummary.SetActive(false);
        QuickTrain.Team current = QuickTrain.Teams[index];
        // Edits go to a copy, so cancelling leaves the saved team untouched.
        QuickTrain.Team team = new QuickTrain.Team();
        if (current != null)
        {
            team.CopyFrom(current);
        }
        Editor editor = _editor;
        // infos is passed to the selector when the editor is first built and to GetUnitInfos
        // afterwards. It is then used by qtte.Refresh to look up each card's unit.
        Dictionary<EFObjectID, QuickTrain.UnitInfo> infos = new Dictionary<EFObjectID, QuickTrain.UnitInfo>();
        if (editor == null)
        {
            Transform root = CocUIUtility.CreateDummy("Editor", transform, Vector3.zero);
            QTTStatUI stat = CocUIUtility.CreateInstance<QTTStatUI>(m_PfStat, root, new Vector3(-350f, 213f, 0f));
            QTTEUI qtte = CocUIUtility.CreateInstance<QTTEUI>(m_PfQTTE, root, new Vector3(0f, 159f, 0f));
            qtte.Init(this);
            Transform btns = CocUIUtility.CreateInstance<Transform>(m_PfQTEButtons, root, new Vector3(312f, 50f, 0f));
            GameObject go = gameObject;
            // Pointing each button's UIButtonMessage at this GameObject routes its presses to this
            // component's handlers.
            _BtnBind(btns, "BtnSave", go);
            _BtnBind(btns, "BtnCancel", go);
            Transform btnClear = _BtnBind(btns, "BtnClear", go);
            TrainSelectorUI selector = CocUIUtility.CreateInstance<TrainSelectorUI>(m_PfTS, root, new Vector3(0, -136, 0));
            selector.Init(new EFObjectID[,] { { EFObjectID.AID_Footman, EFObjectID.AID_Titan },
                                                {EFObjectID.AID_Minotaur, EFObjectID.AID_Harpy },
                                                { EFObjectID.TMID_Meteor, EFObjectID.TMID_Tornado } }, this, infos);


            _editor = editor = new Editor()
            {
                root = root.gameObject,
                stat = stat,
                qtte = qtte,
                btnClear = btnClear.GetComponent<UISprite>(),
                selector = selector
            };
        }
        else
        {
            editor.selector.GetUnitInfos(infos);
            editor.root.SetActive(true);
        }
        editor.index = index;
        editor.team = team;
        editor.dirty = false;
        editor.stat.Refresh(team);
        editor.qtte.Refresh(current, infos);
        // Clear starts greyed when the slot holds no saved team.
        editor.btnClear.grayScale = current == null ? 1 : 0;
        editor.selector.Refresh(team);
    }

    internal void OnAdd(QuickTrain.UnitInfo info)
    {
        Editor editor = _editor;
        QuickTrain.Team team = editor.team;
        team.Add(info);
        editor.stat.Refresh(team);
        editor.qtte.Add(team, info);
        editor.btnClear.grayScale = 0;
        editor.selector.Refresh(team);
        editor.dirty = true;
    }

    internal int OnRemove(QuickTrain.UnitInfo info)
    {
        Editor editor = _editor;
        QuickTrain.Team team = editor.team;
        int remainsCount = team.Remove(info);
        editor.stat.Refresh(team);
        // Clear is greyed only once the last unit of the last group is gone.
        if (remainsCount == 0 && team.m_Groups.Count == 0)
        {
            editor.btnClear.grayScale = 1;
        }
        editor.selector.Refresh(team);
        editor.dirty = true;
        return remainsCount;
    }

    private void OnEnable()
    {
        if (_editor != null && _editor.root.activeSelf)
        {
            _editor.root.SetActive(false);
        }
        if (_rootSummary == null)
        {
            // TrainInfo is refreshed before the rows read its capacities in QTTStatUI.
            TrainInfo.Refresh();

            Transform root = CocUIUtility.CreateDummy("Summary", transform, Vector3.zero);
            _rootSummary = root.gameObject;
            QuickTrain.Team[] teams = QuickTrain.Teams;
            // Rows stack downward from y = 170 in steps of 137, so rows 0, 1 and 2 sit at 170, 33
            // and -104. Row i becomes child i of the summary root, which OnSave relies on.
            float py = 170f;
            QTTUI[] qtts = _qtts = new QTTUI[teams.Length];
            for (int i = 0; i < teams.Length; ++i)
            {
                QTTUI qtt = CocUIUtility.CreateInstance<QTTUI>(m_PfQTT, root, new Vector3(0f, py, 0f));
                qtt.Init(this, i);
                qtt.Refresh(teams[i]);
                py -= 137;
                qtts[i] = qtt;
            }
        }
        RefreshQTTsTrainButton();
        _rootSummary.SetActive(true);
    }

    private void OnDisable()
    {
        QuickTrain.Save(true);
        if (_rootSummary != null)
        {
            UnityEngine.Object.Destroy(_rootSummary);
            _rootSummary = null;
        }
        if (_editor != null)
        {
            UnityEngine.Object.Destroy(_editor.root);
            _editor = null;
        }
    }

    private void OnSave()
    {
        if (_editor.dirty)
        {
            QuickTrain.Team team = _editor.team;
            int i = _editor.index;
            // GetChild(i) finds slot i's row because OnEnable created the rows in slot order as
            // the summary root's only children.
            QTTUI qtt = _rootSummary.transform.GetChild(i).GetComponent<QTTUI>();
            // An edited team that is left empty frees the slot, and the row shows its create
            // state.
            if (team.m_Groups.Count == 0)
            {
                QuickTrain.Teams[i] = null;
                team = null;
            }
            else
            {
                // The copy is written into the slot's existing team, creating one if the slot was
                // empty, so the editor's working copy never becomes the saved object.
                var slot = QuickTrain.Teams;
                QuickTrain.Team _t = slot[i];
                if (_t == null)
                {
                    _t = new QuickTrain.Team();
                    slot[i] = _t;
                }
                _t.CopyFrom(team);
                team = _t;
            }
            qtt.Refresh(team);
            QuickTrain.Save(false);
        }
        // The buttons are rechecked and the editor is closed even when nothing changed.
        RefreshQTTsTrainButton();
        PopupTips.Push(COCLocalization.L.IBT_PVPGo, Color.white);
        OnCancel();
    }

    private void OnCancel()
    {
        _editor.team = null;
        _editor.root.SetActive(false);
        _rootSummary.SetActive(true);
    }

    private void OnClear()
    {
        Editor editor = _editor;
        QuickTrain.Team team = editor.team;
        // Clearing an already empty team changes nothing and keeps dirty as it was.
        if (team.m_Groups.Count > 0)
        {
            team.Clear();
            editor.stat.Refresh(team);
            editor.qtte.Clear();
            editor.btnClear.grayScale = 1;
            editor.selector.Refresh(team);
            editor.dirty = true;
        }
    }

    private static Transform _BtnBind(Transform btns, string name, GameObject target)
    {
        Transform btn = btns.Find(name);
        btn.GetComponent<UIButtonMessage>().target = target;
        return btn;
    }

    private void RefreshQTTsTrainButton()
    {
        EFGameManager instance = EFGameManager.instance;
        int apleft = instance.armyTrain.GetLeftTrainCapacity();
        int mpleft = instance.magicTrain.GetLeftTrainCapacity();
        int food = XCPlayerManager.Me.GetFood();
        // EventScore supplies the ruby count that is compared against each team's ruby cost.
        int ruby = EmpireTaskExtraData.Instance.EventScore;
        QTTUI[] qtts = _qtts;
        QuickTrain.Team[] teams = QuickTrain.Teams;
        // _qtts was sized from QuickTrain.Teams in OnEnable, so index i pairs a row with its slot;
        // this needs the summary to exist.
        for (int i = 0; i < teams.Length; ++i)
        {
            qtts[i].RefreshTrainButton(teams[i], apleft, mpleft, food, ruby);
        }
    }
}
