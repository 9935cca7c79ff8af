/*
 * Fetches system announcements for a server and language, keeping two cache layers: a per-session
 * dictionary of parsed AnnouncementCacheData, and a raw Hashtable tree persisted as JSON in
 * PlayerPrefs. GetFromCacheOrServer serves the parsed entry if it was fetched locally within 30
 * minutes. Otherwise it builds a request carrying the last server time and the cached object. When
 * response runs, the server's data is merged into that cache (code 0) or the cache is reused (code
 * -1). On those paths the persisted tree is pruned to the current language and saved, and the
 * resulting list is published to XCPlayerManager before the callback runs.
 */
using UnityEngine;

using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using CustomPlugins;
using ValvaTix;

[AutoRecycle]
public class EvtGetAnnouncement : CommonWWWEvent
{
    /// <summary>
    /// Holds the cache passed by the caller, which is null, a raw Hashtable from sHtAnnouncement,
    /// or an AnnouncementCacheData; response branches on which of these it is.
    /// </summary>
    object mCache;
    int mServerId;
    string mLanguage;
    System.Action mCallback = null;
    /// <summary>
    /// Keeps the cache and callback for response and adds the request parameters; time is the
    /// server timestamp of the last fetch, or 0 when nothing usable is cached.
    /// </summary>
    private EvtGetAnnouncement ( int serverId, long lastRequestTime, string language, object cache, System.Action callback )
        : base("report.getSystemNews")
    {
        mCache = cache;
        mServerId = serverId;
        mLanguage = language;
        mCallback = callback;
        AddData( "server_id", serverId);
        AddData( "lang", language );
        AddData( "time", lastRequestTime );
        AddData( "ver", Config.Version );
    }

    // sHtAnnouncement = {HashTable<serverId, HashTable<language, RecvData>>}
    static System.Collections.Hashtable sHtAnnouncement = null;

    /// <summary>
    /// Parsed caches keyed by server id, a hyphen and the language, so server 12 with language L is
    /// stored under "12-L"; entries are added by the AnnouncementCacheData constructor that takes a
    /// server id.
    /// </summary>
    static Dictionary<string, AnnouncementCacheData> sDictAnnouncement = new Dictionary<string, AnnouncementCacheData>();

    protected override void response(int code)
    {
        List<Announcement> listAnno = null;
        bool bIsOldAnnoData = false;

        try
        {
            switch ( code )
            {
                case 0:
                    {
                        Hashtable htCacheData;
                        AnnouncementCacheData lastData;
                        // No cache: a new raw table is built and registered under sHtAnnouncement,
                        // which must already be initialized because CreateEmptyCache indexes it.
                        if ( mCache == null )
                        {
                            htCacheData = new Hashtable();
                            htCacheData[ "data" ] = RecvData[ "data" ];
                            htCacheData[ "time" ] = RecvData[ "time" ];
                            lastData = CreateEmptyCache( htCacheData, mServerId, mLanguage );
                        }
                        else if ( mCache is Hashtable )
                        {
                            // A table taken from sHtAnnouncement is updated in place, so the
                            // persisted tree sees the new data without being re-linked.
                            htCacheData = mCache as Hashtable;
                            htCacheData[ "data" ] = RecvData[ "data" ];
                            htCacheData[ "time" ] = RecvData[ "time" ];
                            lastData = new AnnouncementCacheData( htCacheData, mServerId, mLanguage );
                        }
                        else  if ( mCache is AnnouncementCacheData )
                        {
                            lastData = mCache as AnnouncementCacheData;
                            // Reuses the old cache's raw table and replaces the dictionary entry
                            // with a freshly parsed object, which also resets the local request
                            // time.
                            htCacheData = lastData.mRawData;
                            htCacheData[ "data" ] = RecvData[ "data" ];
                            htCacheData[ "time" ] = RecvData[ "time" ];
                            lastData = new AnnouncementCacheData( htCacheData, mServerId, mLanguage );
                        }
                        else
                        {
                            throw new System.Exception( "Unknown cache type: " + mCache.GetType().Name );
                        }
                        listAnno = lastData.mListAnnouncement;
                        // Setting this flag makes the finally block prune and save the persisted
                        // tree.
                        bIsOldAnnoData = true;
                    }

                    break;

                case -1:
                    // Code -1 keeps the cached data; only a missing cache is created, registered
                    // and saved.
                    if ( mCache == null )
                    {
                        listAnno = CreateEmptyCache( new Hashtable(), mServerId, mLanguage ).mListAnnouncement;
                        bIsOldAnnoData = true;
                    }
                    else if ( mCache is Hashtable )
                    {
                        AnnouncementCacheData lastData = new AnnouncementCacheData( mCache as Hashtable, mServerId, mLanguage );
                        listAnno = lastData.mListAnnouncement;
                    }
                    else  if ( mCache is AnnouncementCacheData )
                    {
                        listAnno = ( mCache as AnnouncementCacheData ).mListAnnouncement;
                    }
                    else
                    {
                        throw new System.Exception( "Unknown cache type: " + mCache.GetType().Name );
                    }
                    break;

                // Any other code yields no list; the finally block still runs and delivers an
                // empty list.
                default:
                    listAnno = null;
                    return;
            }
        }
        catch ( System.Exception )
        {
            // Returning here does not skip finally, so the callback is still invoked with the list
            // set so far, or an empty one.
            return;
        }
        finally
        {
            if (bIsOldAnnoData == true && sHtAnnouncement != null )
            {
                Hashtable htNew = new Hashtable();

                // Rebuilds the tree keeping only the current language under each server, dropping
                // other languages and servers that lack it, so the saved JSON holds data for one
                // language.
                foreach ( DictionaryEntry kvServer in sHtAnnouncement )
                {
                    Hashtable htLanguages = kvServer.Value as Hashtable;
                    if ( htLanguages != null && htLanguages.ContainsKey( mLanguage ) )
                    {
                        htNew.Add( kvServer.Key, new Hashtable{ { mLanguage, htLanguages[ mLanguage ] } } );
                    }
                }

                sHtAnnouncement = htNew;

                string annoCacheJson = Json.Encode( htNew );

                UnityEngine.PlayerPrefs.SetString( "AnnoCache", annoCacheJson );
            }

            OnAnnouncementReceived(listAnno, mCallback);
        }
    }

    public override bool IsSequenced
    {
        get
        {
            return false;
        }
    }

    private static void OnAnnouncementReceived(List<Announcement> listAnnouncement, System.Action callback)
    {
        // A missing list becomes an empty one, so the player manager is never given null.
        if (listAnnouncement == null)
        {
            listAnnouncement = new List<Announcement>();
        }

        // The list is stored before the callback runs, so the callback can read it from the player
        // manager.
        XCPlayerManager.instance.announcemnets = listAnnouncement;
        callback();
    }

    public static void GetFromCacheOrServer(int serverId, System.Action callback)
    {
        string language = ConfigData.LanguageName[(int)XCSaveDataManager.instance.configData.language];

        AnnouncementCacheData cacheData = null;

        // 优先使用已经加载并且暂存于[sDictAnnouncement]的数据
        if ( sDictAnnouncement.TryGetValue( serverId + "-" + language, out cacheData ) )
        {
            // 如果已经加载不超过30分钟，就只从暂存数据处获取
            if (EFUtility.UnixTimeStamp - cacheData.mLastRequestTimeLocal < 0.5f * 3600f)
            {
                OnAnnouncementReceived(cacheData.mListAnnouncement, callback);
            }
            else
            {
                // Stale entry: request again, sending the server time of the last fetch and
                // passing the entry so response can refresh it.
                new EvtGetAnnouncement( serverId, cacheData.mLastRequestTime, language, cacheData, callback );
            }
        }
        else
        {
            // The persisted tree is loaded on first use or after a clear.
            if ( sHtAnnouncement == null )
            {
                InitAnnouncementCache();
            }

            // Keys are server id strings, matching how CreateEmptyCache stores them.
            Hashtable htCacheData = sHtAnnouncement[ serverId.ToString() ] as Hashtable;
            if ( htCacheData != null )
            {
                Hashtable htLanguage = htCacheData[ language ] as Hashtable;
                if ( htLanguage != null )
                {
                    // If the stored time cannot be converted, the exception is swallowed and
                    // control falls through to a fresh request with time 0 and no cache.
                    try
                    {
                        new EvtGetAnnouncement( serverId, Convert.ToInt64( htLanguage[ "time" ] ), language, htLanguage, callback );
                        return;
                    }
                    catch ( System.Exception )
                    {
                    }
                }
            }
            new EvtGetAnnouncement( serverId, 0, language, null, callback );
        }
    }

    private static void InitAnnouncementCache()
    {
        // Decodes the JSON saved by response; empty, undecodable or non-table data leaves an empty
        // tree, so sHtAnnouncement is not null after this call.
        string annoCacheJson = PlayerPrefs.GetString( "AnnoCache" );

        if ( !string.IsNullOrEmpty( annoCacheJson ) )
        {
            try
            {
                sHtAnnouncement = Json.Decode( annoCacheJson ) as System.Collections.Hashtable;
                if ( sHtAnnouncement != null )
                {
                    return;
                }
            }
            catch (System.Exception)
            {

            }
        }
        sHtAnnouncement = new Hashtable();
    }

    /// <summary>
    /// Parsed view over one raw table holding "data", an array of rows, and "time"; the raw table
    /// is kept so later responses can overwrite it.
    /// </summary>
    private class AnnouncementCacheData
    {
        public List<Announcement> mListAnnouncement = new List<Announcement>();
        // 上一次获取广播的时间戳
        public long mLastRequestTime;
        /// <summary>
        /// Local clock at parse time, used for the 30-minute reuse check; unlike mLastRequestTime
        /// it does not come from the server.
        /// </summary>
        public long mLastRequestTimeLocal;

        public Hashtable mRawData;

        public AnnouncementCacheData( Hashtable htRawCacheData )
        {
            ArrayList arrAnno = htRawCacheData[ "data" ] as ArrayList;
            long curTimeStamp = EFUtility.UnixTimeStamp;

            // 删去已经过期的广播数据
            for ( int i = 0; i < arrAnno.Count; ++i )
            {
                Hashtable htRow = arrAnno[i] as Hashtable;

                int expiry = Convert.ToInt32(htRow["expire_ts"]);
                if (curTimeStamp > expiry)
                {
                    // Removing from the raw array also drops expired rows from the stored data;
                    // decrementing i revisits the index that now holds the next row, so with
                    // [expired A, B], A is removed at index 0 and B is read at index 0 next.
                    arrAnno.RemoveAt( i );
                    --i;
                    continue;
                }

                Announcement anno = new Announcement();
                anno.ID     = Convert.ToString(htRow["msg_guid"]);
                anno.Title  = Convert.ToString(htRow["title"]);
                anno.Message = Convert.ToString(htRow["content"]);
                anno.Type   = (Announcement.announceType)Convert.ToInt32(htRow["msg_type"]);
                anno.TimeStamp = Convert.ToInt32(htRow["sent_ts"]);
                anno.Expiry = expiry;
                anno.DisplayWeight = Convert.ToInt32(htRow["display_weight"]);

                mListAnnouncement.Add(anno);
            }

            // Sorts by DisplayWeight descending because ac2 is compared with ac1, so weight 5
            // comes before weight 2.
            mListAnnouncement.Sort((ac1, ac2) => ac2.DisplayWeight.CompareTo(ac1.DisplayWeight));

            mLastRequestTime = Convert.ToInt64(htRawCacheData[ "time" ]);
            mLastRequestTimeLocal = EFUtility.UnixTimeStamp;

            mRawData = htRawCacheData;
        }

        public AnnouncementCacheData(Hashtable htRawCacheData, int serverId, string language)
            : this(htRawCacheData)
        {
            string key = serverId + "-" + language;

            // Registration replaces any earlier cache for the same server and language.
            sDictAnnouncement[key] = this;
        }
    }

    /// <summary>
    /// Ensures the server has a language table in sHtAnnouncement, stores the raw table under the
    /// language, and returns a parsed cache that is also registered in sDictAnnouncement.
    /// </summary>
    private static AnnouncementCacheData CreateEmptyCache( Hashtable htRawAnnoData, int serverId, string language )
    {
        string serverIDString = serverId.ToString();

        Hashtable htLanguages = sHtAnnouncement[ serverIDString ] as Hashtable;
        if ( htLanguages == null )
        {
            htLanguages = new Hashtable();
            sHtAnnouncement[ serverIDString ] = htLanguages;
        }
        htLanguages[ language ] = htRawAnnoData;

        return new AnnouncementCacheData( htRawAnnoData, serverId, language );
    }

    /// <summary>
    /// Drops both in-memory layers; PlayerPrefs is untouched, so the next GetFromCacheOrServer
    /// reloads the saved JSON.
    /// </summary>
    public static void ClearCache()
    {
        sHtAnnouncement = null;
        sDictAnnouncement.Clear();
    }

    /// <summary>
    /// Same effect as ClearCache.
    /// </summary>
    public static void Clear()
    {
        sHtAnnouncement = null;
        sDictAnnouncement.Clear();
    }
}
