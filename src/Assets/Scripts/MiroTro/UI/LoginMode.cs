using UnityEngine;
using UnityEngine.SceneManagement;
using COCLocalization;

/// <summary>
/// 登录场景：取服务器列表交给SelectServerUI选服；选定后依次登录、同步服务器时间、
/// 取背包、玩家数据、任务与成就进度和家园建筑，然后进入主场景
/// </summary>
public class LoginMode : MonoBehaviour
{
    public SelectServerUI m_SelectServerUI;

    void Start()
    {
        WorseAgent.AddListener(this, snsReceived);
        GameDataLoader.RequestGameData(OnGameDataLoaded);
    }

    void OnGameDataLoaded()
    {
        EFGlobal.instance.SetFliterWord();

        EvtGetVirtualServers evt = new EvtGetVirtualServers();
        evt.setData();
        WorseAgent.PushMessage(evt);
    }

    void OnDestroy()
    {
        if (WorseAgent.IsCreated)
            WorseAgent.RemoveListener(this);
    }

    public void StartLogin()
    {
        EvtDTLogin evt = new EvtDTLogin();
        evt.setData();
        WorseAgent.PushMessage(evt);
    }

    bool snsReceived(WWWObject o)
    {
        if (EFGlobal.isInResetMode)
            return false;
        if (o is EvtGetVirtualServers)
        {
            EvtGetVirtualServers evt = (EvtGetVirtualServers)o;
            evt.getData();
            ProcessingMask.Hide();
            m_SelectServerUI.Init(this, evt);
        }
        else if (o is EvtDTLogin)
        {
            EvtDTLogin evt = (EvtDTLogin)o;
            switch (evt.getData())
            {
                case EvtDTLogin.DT_RET.UNDER_ATTACK:
                    EFGlobal.instance.MessageNeedReset(string.Format(L.WM_LOGINWAIT, Mathf.CeilToInt(evt.OnAttackLeftTime)));
                    break;
                case EvtDTLogin.DT_RET.VERSION_ERROR:
                    EFGlobal.instance.dialogUI.InitReset(EFGlobal.GameQuit, L.WM_VERSIONERROR, L.SBM_WARNING);
                    break;
                case EvtDTLogin.DT_RET.MD5_ERROR:
                    EFGlobal.instance.dialogUI.InitReset(EFGlobal.GameQuit, L.WM_DATACHECKERROR, L.SBM_WARNING);
                    break;
                case EvtDTLogin.DT_RET.SERVER_ERROR:
                    EFGlobal.instance.MessageNeedReset(L.WM_LOGIN_SERVER_ERROR);
                    break;
                default:
                    EvtDTLogin.IsLogined = true;
                    EFGlobal.instance.GetLoginServerTime();
                    break;
            }
        }
        else if (o is EvtGetServerTS)
        {
            EvtGetServerTS evt = (EvtGetServerTS)o;
            evt.getData();
            EFGlobal.instance.SetServerTime(evt.server_time);
            XCItemDataManager.Instance.getPlayerItemsFromServer(OnItemsLoaded);
        }
        else if (o is EvtGetRoleVarM)
        {
            ((EvtGetRoleVarM)o).getData();
            new ValvaTix.EvtRequestAllData();
            new RuntimeTask.EvtGetTaskData();
        }
        else if (o is RuntimeTask.EvtGetTaskData)
        {
            EvtGetAllMissions missions = new EvtGetAllMissions();
            missions.setData();
            WorseAgent.PushMessage(missions);
        }
        else if (o is EvtGetAllMissions)
        {
            ((EvtGetAllMissions)o).getData();
            // 自己的家园，不指定布局
            EvtGetAllBuildData evt = new EvtGetAllBuildData();
            evt.setData(true, (EvtGetAllBuildData.LayoutType)(-1));
            WorseAgent.PushMessage(evt);
        }
        else if (o is EvtGetAllBuildData)
        {
            EvtGetAllBuildData evt = (EvtGetAllBuildData)o;
            XCPlayerManager.instance.Player.BuildData = EFGlobal.instance.ToLocalBuildFormat(evt.getData());
            SceneManager.LoadScene("2dtest");
        }
        return true;
    }

    void OnItemsLoaded(int code)
    {
        if (code != 0 || EFGlobal.isInResetMode)
            return;
        new EvtGetRoleVarM();
    }
}
