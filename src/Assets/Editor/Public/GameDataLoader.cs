/*
 * Fetches the game-data asset bundle from the server and serves named assets from it, falling back
 * to objects assigned in the inspector. RequestGameData starts a version request; when it
 * succeeds, requestGD downloads or reuses the cached bundle for that version and CRC, and
 * LoadAssetBundle turns the result into the live bundle. On success the registered callbacks run,
 * then the single next step. Any failure opens a dialog that quits the game. Load, the lazily
 * built local dictionary and Clear all share the static fields below, so their state outlives any
 * one request.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ValvaTix;
using Object = UnityEngine.Object;

[AutoRecycle]
public class GameDataLoader : LocalData<GameDataLoader>
{
    public UnityEngine.Object[] m_LocalGameData;

    const string kPlatform = "android";
    /// <summary>
    /// Stays null until a load finishes. While it is null, Load serves only the one predefined
    /// local asset.
    /// </summary>
    static AssetBundle sGameDataAssetBundle = null;
    static Dictionary<string, Object> sLocalGameData = null;
    static List<InitCallback> sInitCallbacks = null;
    static InitCallback sNextStep = null;
    static DialogUI.deResult fc = null;

    public static void RequestGameData(MonoBehaviour coroutineHolder, InitCallback nextStep)
    {
        // Only the latest next step is kept, so an earlier caller's step is replaced if a second
        // request starts before the first finishes.
        sNextStep = nextStep;

        if (sGameDataAssetBundle != null)
        {
            // Unload(true) also destroys assets already loaded from the old bundle, so objects
            // taken from it become invalid when a new request begins.
            sGameDataAssetBundle.Unload(true);
            sGameDataAssetBundle = null;
        }

        new RequestGameDataVersionEvent(coroutineHolder);
    }

    public static void RequestGameData(InitCallback nextStep)
    {
        RequestGameData(EFGlobal.instance, nextStep);
    }

    static IEnumerator LoadAssetBundle(WWW www)
    {
        // The assembly is read from the bytes of a text asset and loaded in memory. Its static Get
        // method receives the downloaded bundle and must return a byte array that is itself bundle
        // data.
        TextAsset dll = UnityEngine.Resources.Load("DynamicDlls/MemoryBlo") as TextAsset;
        Assembly whatEverMyName = Assembly.Load(dll.bytes);
        Type t = whatEverMyName.GetType("Blo.Blo");
        MethodInfo m = t.GetMethod("Get");
        object[] parameters = new object[] 
		{
			www.assetBundle
		};
        object ret = null;
        try
        {
            ret = m.Invoke(null, parameters);
        }
        catch
        {
            ret = null;
            // After an invoke failure, ret stays null and the coroutine ends with only the failure
            // dialog.
            FailLoad("Failed to invoke blo");
        }
        if (ret != null)
        {
            // The returned object is cast with "as", so a non-byte[] result gives null data, and
            // the null bundle check below catches it.
            AssetBundleCreateRequest req = AssetBundle.LoadFromMemoryAsync(ret as byte[]);
            yield return req;

            AssetBundle ab = req.assetBundle;
            if (ab == null)
            {
                FailLoad("Cannot create assetbundle");
            }
            else
            {
                sGameDataAssetBundle = ab;

                // Callbacks run only after the new bundle is stored, so anything they Load comes
                // from it.
                RunCallbacks();
            }
        }
    }

    class RequestGameDataVersionEvent : CommonWWWEvent
    {
        private MonoBehaviour mCoroutineHolder;
        public override bool IsSequenced { get { return false; } }
        public RequestGameDataVersionEvent(MonoBehaviour coroutineHolder)
            : base("report.requestGameDataVersion")
        {
            AddData("plat", kPlatform);
            AddData("site_id", Config.IntSite);
            AddData("ver", Config.Version);

            mCoroutineHolder = coroutineHolder;
        }

        protected override void response(int code)
        {
            // A code of 0 means success. Any other code ends the load with the failure dialog.
            if (code != 0)
            {
                FailLoad("Request version failed");
            }
            else
            {
                // The coroutine runs on the caller's MonoBehaviour, so it stops if that object is
                // disabled or destroyed.
                mCoroutineHolder.StartCoroutine(requestGD(code, RecvData.ContainsKey("common")));
            }
        }

        IEnumerator requestGD(int code, bool common)
        {
            // The version value is "ver:crc". For example, "12:3456789" gives bundle version 12
            // and CRC 3456789, and both go to the cache lookup.
            string com_vars = Convert.ToString(RecvData["version"]);

            string[] split_vars = com_vars.Split(':');
            int ab_ver = Convert.ToInt32(split_vars[0]);
            uint ab_crc = Convert.ToUInt32(split_vars[1]);

            ServerConfig cfg = LocalData<ServerConfig>.Instance;
            string req = Config.MakeUrl(cfg.gameDataUrl, 1) + kPlatform + "&ver=" + cfg.version + "&site_id=";
            // If the reply has a "common" key, the shared site id 9999 is requested instead of
            // this site's own.
            req += common ? 9999 : Config.IntSite;

            // Unity reuses the cached copy when the version and CRC match, and downloads
            // otherwise.
            WWW www = WWW.LoadFromCacheOrDownload(req, ab_ver, ab_crc);

            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                FailLoad(www.error);
            }
            else if (www.isDone)
            {
                mCoroutineHolder.StartCoroutine(LoadAssetBundle(www));
            }
        }
    }

    static void FailLoad(string reason)
    {
        if (EFGlobal.instance != null)
        {
            // Every dialog result leads to GameQuit, so a failed load cannot be retried from here.
            DialogUI.deResult fc = (bool result) =>
            {
                EFGlobal.GameQuit(true);
            };

            EFGlobal.instance.dialogUI.InitSimple(fc, COCLocalization.L.WM_DOWNLOAD_FAILED);
        }
    }

    #region Callbacks

    public delegate void InitCallback();

    /// <summary>
    /// Callbacks build up across loads and run in the order they were registered, until Clear
    /// empties the list.
    /// </summary>
    public static void RegisterCallback(InitCallback callback)
    {
        if (sInitCallbacks == null)
        {
            sInitCallbacks = new List<InitCallback>();
        }
        sInitCallbacks.Add(callback);
    }

    static void RunCallbacks()
    {
        foreach (InitCallback cb in sInitCallbacks)
        {
            cb();
        }
        if (sNextStep != null)
        {
            sNextStep();
        }
    }

    #endregion

    #region Interfaces

    public static T Load<T>(string name) where T : Object
    {
        Object result = null;

        if (sGameDataAssetBundle == null)
        {
            // Before any bundle exists, only this name may come from local data. Every other name
            // returns null.
            if (name == "PlatformSpecificPredefinedData" && DictLocalGameData.TryGetValue(name, out result))
            {
                return result as T;
            }
            else
            {
                return null;
            }
        }
        else
        {
            // The bundle wins over local data. A local object is used only when the bundle has no
            // asset of that name and type.
            result = sGameDataAssetBundle.LoadAsset(name, typeof(T));

            if (result == null)
            {
                if (DictLocalGameData.TryGetValue(name, out result))
                {
                    return result as T;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return result as T;
            }
        }
    }

    #endregion
    #region LocalGameData

    static Dictionary<string, Object> DictLocalGameData
    {
        get
        {
            // Built once, on first use. Instance's array is then set to null, so later changes to
            // that inspector field are not picked up.
            if (sLocalGameData == null)
            {
                sLocalGameData = new Dictionary<string, Object>();

                AddToDictionary(Instance.m_LocalGameData);
                Instance.m_LocalGameData = null;
            }

            return sLocalGameData;
        }
    }

    static void AddToDictionary(Object[] gds, bool addCopy = true)
    {
        foreach (Object gd in gds)
        {
            string key = gd.name;
            int k = key.IndexOf('@');
            // A name such as "X@2" is stored under "X". Dictionary.Add throws if two trimmed names
            // clash. By default each entry is an Instantiate copy rather than the original object.
            sLocalGameData.Add(k < 0 ? key : key.Substring(0, k), addCopy ? GameObject.Instantiate(gd) : gd);
        }
    }
    #endregion

    public static void Clear()
    {
        #region caches
        if (sGameDataAssetBundle != null)
        {
            sGameDataAssetBundle.Unload(true);
            sGameDataAssetBundle = null;
        }

        if (sLocalGameData != null)
        {
            foreach(var gd in sLocalGameData.Values)
            {
                // Destroys the copies made in AddToDictionary. The next DictLocalGameData access
                // rebuilds nothing, because the source array was nulled on the first build.
                GameObject.Destroy(gd);
            }
            sLocalGameData.Clear();
            sLocalGameData = null;
        }
        #endregion

        #region callbacks
        sInitCallbacks.Clear();
        sNextStep = null;
        #endregion
    }
}
