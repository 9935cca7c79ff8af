/*
 * Bridges the game to a native Android SDK layer. The abstract SDKProxy keeps one component on a
 * persistent GameObject and routes the public static calls Init, Login, Pay, Exit and ExtraData to
 * the subclass's Do* methods. Init must run first, because it is the only entry that creates that
 * object; the other entries do nothing while it is absent. Do* methods reach the Java class
 * through _CallDefaultMethod with a JSON string. Callback* methods take JSON strings and turn the
 * results into toasts, login cancellation, web requests or a game quit, and SDKProxy360 posts
 * tokens and orders to game servers with WWW coroutines first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using CustomPlugins;

public abstract class SDKProxy : MonoBehaviour
{
    /// <summary>
    /// Callback* methods receive a JSON string; Do* methods start the matching SDK action and are
    /// reached through the public static entries below.
    /// </summary>
    protected abstract void CallbackInit(String data);
    protected abstract void CallbackExit(String data);
    protected abstract void CallbackLogin(String data);
    protected abstract void CallbackLogout(String data);
    protected abstract void CallbackPay(String data);
    protected abstract void CallbackExtra(String data);
    protected abstract void DoInit(int err);
    protected abstract void DoExit(bool withUI);
    protected abstract void DoPay(ShopItemDatabase.ItemTreasure item);
    protected abstract void DoLogin();
    protected abstract void DoExtraData(string type);

    /* 通用方法 */

    private static Type GetImplType()
    {
        // Chooses which subclass Init attaches; SDKProxy360 is the one used.
        return typeof(SDKProxy360);
    }

    /// <summary>
    /// Looks up the root object "_SDKProxy3" by path. When it is absent, a type creates it with
    /// that component and keeps it across scene loads, and no type returns null. When it is
    /// present, type is ignored and the existing SDKProxy component is returned, so a second Init
    /// reuses the first component.
    /// </summary>
    protected static SDKProxy _GetInstance(Type type = null)
    {
        GameObject o = GameObject.Find("/_SDKProxy3");

        if (o == null)
        {
            if (type == null)
            {
                return null;
            }

            o = new GameObject("_SDKProxy3", type);
            DontDestroyOnLoad(o);
        }

        var p = o.GetComponent<SDKProxy>();

        return p;
    }

    /// <summary>
    /// Serialises the argument for the static Java method name and returns its int result. Null and
    /// an empty Hashtable both send an empty string, a non-empty Hashtable is JSON-encoded, and a
    /// string is passed as is; any other type becomes null through the as cast.
    /// </summary>
    protected static int _CallDefaultMethod(string name, object data = null)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.lanvenor.sdkproxy3.BaseProxy"))
        {
            string json;

            if (data == null)
            {
                json = string.Empty;
            }
            else if (data is Hashtable)
            {
                json = (data as Hashtable).Count == 0 ? string.Empty : Json.Encode(data);
            }
            else
            {
                json = data as String;
            }

            return jc.CallStatic<int>(name, json);
        }
    }

    protected static Hashtable _GetMetaData(params string[] names)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.lanvenor.sdkproxy3.BaseProxy"))
        {
            // Asks the Java side for metadata values by name and decodes the JSON reply; a reply
            // that does not decode to an object yields null.
            string ret = jc.CallStatic<string>("GetMetaData", (object)names);

            return Json.Decode(ret) as Hashtable;
        }
    }

    protected static int _GetMetaDataInt(string name)
    {
        var ht = _GetMetaData(name);

        // A missing table or key gives 0, so a stored 0 and an absent entry look the same to
        // callers.
        return ht == null || !ht.ContainsKey(name) ? 0 : Convert.ToInt32(ht[name]);
    }

    protected static string _GetMetaDataString(string name)
    {
        var ht = _GetMetaData(name);

        // Absent entries give null rather than an empty string.
        return ht == null || !ht.ContainsKey(name) ? null : ht[name].ToString();
    }

    /// <summary>
    /// Returns the integer at "err" and exposes the decoded table through ht. -50 marks any
    /// failure: text that is not a JSON object, a missing "err" key, or an exception from decoding
    /// or conversion (then ht is null). Example: {"err":3} returns 3.
    /// </summary>
    protected static int _GetCallbackResult(String data, out Hashtable ht)
    {
        try
        {
            ht = Json.Decode(data) as Hashtable;
            if (ht == null || !ht.ContainsKey("err"))
            {
                return -50;
            }
            var ret = Convert.ToInt32(ht["err"]);
            return ret;
        }
        catch
        {
            ht = null;
            return -50;
        }
    }

    protected static void _Toast(string text)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.lanvenor.sdkproxy3.BaseProxy"))
        {
            jc.CallStatic("ShowToast", text);
        }
    }

    /// <summary>
    /// Runs a deferred action by code: 0 quits the game, 1 asks the Java side to restart the
    /// application, 2 resets; other codes do nothing.
    /// </summary>
    private static void _doWork(int method)
    {
        switch (method)
        {
            case 0:
                EFGlobal.GameQuit(true);
                break;
            case 1:
                using (AndroidJavaClass jc = new AndroidJavaClass("com.lanvenor.sdkproxy3.BaseProxy"))
                {
                    jc.CallStatic("RestartApplication");
                }
                break;
            case 2:
                // With the ResetApp toggle on, a reset is done as a full restart (code 1) instead
                // of through the scene.
                if (GameSettingAssets.Instance.HasToggle(GameSettingAssets.ToggleConfig.TType.ResetApp))
                {
                    _doWork(1);
                    break;
                }
                // Flags are set before LoadScene so they are already in place when the Reset scene
                // starts.
                EFGlobal.isInResetMode = true;
                EFGlobal.isLockReset = true;
                UnityEngine.SceneManagement.SceneManager.LoadScene("Reset");
                break;
            default:
                break;
        }
    }

    private static IEnumerator _waitAndRun(float delay, int method)
    {
        yield return new WaitForSeconds(delay);
        _doWork(method);
    }

    /// <summary>
    /// Instance method because StartCoroutine needs a live MonoBehaviour. A delay at or below zero
    /// runs the action at once; otherwise it runs after delay seconds (1 by default).
    /// </summary>
    protected void _DelayWork(int method, float delay = 1.0f)
    {
        if (delay <= 0)
        {
            _doWork(method);
        }
        else
        {
            StartCoroutine(_waitAndRun(delay, method));
        }
    }

    /// <summary>
    /// Each error helper toasts its code. _LoginError also hides the processing mask and cancels
    /// the login, _PayError only hides the mask, and _InitError and _OtherError touch neither.
    /// </summary>
    protected static void _InitError(object err)
    {
        _Toast("初始化失败(代码" + err.ToString() + "), 请重新启动游戏");
    }

    protected static void _LoginError(object err)
    {
        _Toast("平台登录失败(代码" + err.ToString() + ")");
        ProcessingMask.Hide();
        EFGlobal.instance.CancelLogin(null);
    }

    protected static void _PayError(object err)
    {
        _Toast("创建订单失败(代码" + err.ToString() + ")");
        ProcessingMask.Hide();
    }

    protected static void _OtherError(object type, object err)
    {
        _Toast("SDK错误(类型" + type.ToString() + ",代码" + err.ToString() + ")");
    }

    /* 对外方法 */

    public static void Exit(bool withUI = true)
    {
        // Uses the no-type lookup, so before Init has created the proxy object this and the other
        // public calls are silently skipped.
        var s = _GetInstance();
        if (s != null)
        {
            s.DoExit(withUI);
        }
    }

    public static void Pay(ShopItemDatabase.ItemTreasure item)
    {
        var s = _GetInstance();
        if (s != null)
        {
            s.DoPay(item);
        }
    }

    public static void Login()
    {
        var s = _GetInstance();
        if (s != null)
        {
            s.DoLogin();
        }
    }

    public static void ExtraData(string type)
    {
        var s = _GetInstance();
        if (s != null)
        {
            s.DoExtraData(type);
        }
    }


    /// <summary>
    /// Creates the proxy if needed and starts initialisation with err 0, which makes DoInit call
    /// the native Init.
    /// </summary>
    public static void Init()
    {
        var type = GetImplType();
        var s = _GetInstance(type);

        s.DoInit(0);
    }
}

public class SDKProxy360 : SDKProxy
{
    /* 基类方法供各子类库调用，若有不同处理请在此实现 */

    protected override void CallbackInit(String data)
    {
        // A true result from SplashScreen ends the callback; otherwise an init error toast with
        // code NS is shown.
        if (SplashScreen.OnSDKInited())
        {
            return;
        }
        _InitError("NS");
    }

    protected override void CallbackExit(String data)
    {
        var ht = Json.Decode(data) as Hashtable;

        if (ht == null || !ht.ContainsKey("which"))
        {
            return;
        }

        // A "which" value of 0 or 1 leaves the game running; any other value reports exitServer
        // role data and then quits. A reply without "which" is ignored.
        switch (Convert.ToInt32(ht["which"]))
        {
            case 0:
            case 1:
                break;
            default:
                SDKProxy.ExtraData("exitServer");
                EFGlobal.GameQuit(true);
                break;
        }
    }

    protected override void CallbackLogin(String data)
    {
        var ht = Json.Decode(data) as Hashtable;

        // Both errno and data must be present, or login fails with code 2000.
        if (ht == null || !ht.ContainsKey("errno") || !ht.ContainsKey("data"))
        {
            _LoginError(2000);
            return;
        }

        var code = Convert.ToInt32(ht["errno"]);
        switch (code)
        {
            case 0:
                // On errno 0 the nested data table must carry a non-empty access_token, which
                // PostAT exchanges for an account id; an empty token fails with 3000.
                ht = (Hashtable)ht["data"];
                var token = ht["access_token"] as string;
                if (string.IsNullOrEmpty(token))
                {
                    _LoginError(3000);
                }
                else
                {
                    StartCoroutine(PostAT(token));
                }
                break;
            // -1 cancels the login without an error toast.
            case -1:
                EFGlobal.instance.CancelLogin(string.Empty);
                break;
            default:
                // Other codes are offset by 2000, so errno 5 becomes code 2005.
                _LoginError(2000 + code);
                break;
        }
    }

    protected override void CallbackLogout(String data)
    {
    }

    protected override void CallbackPay(String data)
    {
        // Hides the mask shown by DoPay; the data is not read.
        ProcessingMask.Hide();
    }

    protected override void CallbackExtra(String data)
    {
    }

    protected override void DoInit(int err)
    {
        // Init always passes 0; a non-zero err would be shown as 1000 + err, so 3 gives 1003.
        if (err == 0)
        {
            _CallDefaultMethod("Init");
        }
        else
        {
            _InitError(1000 + err);
        }
    }

    protected override void DoLogin()
    {
        // On the failure paths of the login flow, _LoginError hides this mask.
        ProcessingMask.Show(null);
        _CallDefaultMethod("Login");
    }

    protected override void DoExit(bool withUI)
    {
        _CallDefaultMethod("Exit");
    }

    protected override void DoPay(ShopItemDatabase.ItemTreasure item)
    {
        ProcessingMask.Show(null);
        StartCoroutine(StartPayOrder(item));
    }

    protected override void DoExtraData(string type)
    {
        // Dereferences Me and its GuildInfo, so a player with guild info must already be loaded.
        MePlayerData me = XCPlayerManager.Me;

        GuildInfoData myGuild = me.GuildInfo;

        string guild = myGuild.GuildName;
        int job = myGuild.Job;
        string jobName = CocUIUtility.ConvertJob(job);

        var method = "ExtraMethod";
        var ht = new Hashtable();
        ht.Add("type", "roleData");
        ht.Add("env", type);
        ht.Add("serverId", me.SERVER_ID.ToString());
        ht.Add("serverName", me.SERVER_NAME);
        ht.Add("userId", me.GUID);
        ht.Add("userName", me.GetNickName());
        ht.Add("userLevel", me.GetLevel());
        // An empty guild name or job name is sent as the placeholder string "无"; jobId is 1 only
        // for job 4 and 0 for every other job.
        ht.Add("unionName", string.IsNullOrEmpty(guild) ? "无" : guild);
        ht.Add("jobId", job == 4 ? 1 : 0);
        ht.Add("jobName", jobName == string.Empty ? "无" : jobName);

        _CallDefaultMethod(method, ht);
    }

    /// <summary>
    /// Posts the SDK token with a platform tag to Config.OpenIdUrl. A transport error is toasted
    /// with its message, and a reply without "id" fails with 4000. A valid id goes to
    /// EFGlobal.Get91PassPort to continue login.
    /// </summary>
    private IEnumerator PostAT(string token)
    {
        WWWForm form = new WWWForm();
        form.AddField("platform", "360");
        form.AddField("qhat", token);
        WWW www = new WWW(Config.OpenIdUrl, form);
        yield return www;

        string err = www.error;
        if (!String.IsNullOrEmpty(err))
        {
            _LoginError(err);
            yield break;
        }

        var ht = Json.Decode(www.text) as Hashtable;

        if (ht == null || !ht.ContainsKey("id"))
        {
            _LoginError(4000);
            yield break;
        }

        EFGlobal.instance.Get91PassPort(ht["id"].ToString());
        yield break;
    }

    /// <summary>
    /// Registers the order with the game server first, then starts the SDK payment with the amount
    /// the server returns.
    /// </summary>
    private IEnumerator StartPayOrder(ShopItemDatabase.ItemTreasure item)
    {
        MePlayerData me = XCPlayerManager.Me;

        // 拼装订单
        Guid gid = Guid.NewGuid();
        // A fresh GUID in "N" form (32 hex digits, no hyphens) serves as both the server
        // transaction_id and the SDK orderId, which ties the two records together.
        string orderId = gid.ToString("N");

        WWWForm wf = new WWWForm();
        wf.AddField("site_id", Config.IntSite);
        wf.AddField("package_id", (int)item.Id);
        wf.AddField("uid", me.GUID);
        wf.AddField("amount", (int)item.orgSale);
        wf.AddField("paid_amount", (int)item.nowSale);
        wf.AddField("transaction_id", orderId);

        WWW www = new WWW(Config.OrderUrl, wf);
        yield return www;

        string err = www.error;
        if (!String.IsNullOrEmpty(err))
        {
            _PayError(err);
            yield break;
        }

        string response = www.text;
        // The server answers with a bare number. Empty text or the literal "error" fails with
        // 1000, and non-numeric text fails with 2000.
        if (String.IsNullOrEmpty(response) || response == "error")
        {
            _PayError(1000);
            yield break;
        }

        double d_amount;
        if (!Double.TryParse(response, out d_amount))
        {
            _PayError(2000);
            yield break;
        }

        var method = "Pay";
        var ht = new Hashtable();
        ht.Add("qhUserId", me.DT_ID);
        // The value is multiplied by 100 and truncated, so a reply of "12.5" sends 1250.
        ht.Add("amount", (int)(d_amount * 100));  // 金额单位是分
        ht.Add("prodName", item.Name);
        ht.Add("prodId", ((int)item.Id).ToString());
        ht.Add("userName", me.GetNickName());
        ht.Add("userId", me.GUID);
        ht.Add("orderId", orderId);
        ht.Add("serverId", me.SERVER_ID);
        ht.Add("serverName", me.SERVER_NAME);
        ht.Add("userLevel", me.GetLevel());
        ht.Add("userDiamond", me.GetGem());
        ht.Add("userUnion", me.GuildInfo.GuildName);
        ht.Add("appName", COCLocalization.L.GetString("WM_GAMENAME", "CN"));
        // The callback URL is built by Config.MakeUrl from the first platform string value.
        ht.Add("payCallback", Config.MakeUrl(PlatformSpecificPredefinedData.Instance.m_StringValues[0], 1));
        _CallDefaultMethod(method, ht);
    }
}
