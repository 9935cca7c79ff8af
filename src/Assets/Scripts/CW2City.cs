/*
 * Draws one city node on an NGUI map and keeps it in step with its data. Init places the node from
 * predefined data times a scale factor and finds its connected cities in the manager's city array.
 * Init must run on every city before InitConnection, because that method reads the other cities'
 * cached transforms. InitConnection creates one line sprite per unordered pair of cities and
 * shares it through the manager's dictionary. InitAppearance then sets the labels, banner, fight
 * effect, icon and reachability, and colours the segments along the reach paths. Clicks go to the
 * manager, which calls OnSelected or OnUnselected.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CW2City : MonoBehaviour {
    public CW2CityData m_Data;
    public CW2City[] m_Connections;
    public UILabel m_OccupyName;
    public UILabel m_UnionName;
    public UISprite m_UnionBanner;
    public GameObject m_Selection;
    public UISprite m_CityIcon;
    public UISprite m_StateIcon;
    public GameObject m_FightEffect;
    public GameObject m_SelectableObjects;

    [System.NonSerialized]
    public Transform mCachedTransform;

    [System.NonSerialized]
    public CW2CityManager mManager;

    [System.NonSerialized]
    bool mSelected = false;

    [System.NonSerialized]
    bool mSelectable = false;

    [System.NonSerialized]
    public List<UISprite> mConnectionPath = new List<UISprite>();

    public void Init(CW2CityManager manager, float scale)
    {
        mManager = manager;
        mCachedTransform = transform;
        name = m_Data.Name;
        mCachedTransform.localPosition = m_Data.mPredefinedData.m_Position * scale;

        m_Connections = new CW2City[m_Data.m_ConnectedCities.Length];

        mConnectionPath.Clear();

        for (int i = 0; i < m_Connections.Length; ++i)
        {
            var dataId = m_Data.m_ConnectedCities[i];
            // City ids are one-based and the array is zero-based, so id 3 reads mCities[2]; the
            // manager's array must be fully filled before this runs.
            m_Connections[i] = manager.mCities[dataId.mPredefinedData.m_Id - 1];
        }

        m_FightEffect.SetActive(false);
    }

    public void InitConnection()
    {
        var data = m_Data;
        int cityIdThis = data.mCityId;
        int cityIdNext;
        UISprite sprite;
        string connectionKey;

        Vector3 thisPosition = mCachedTransform.localPosition;

        foreach (var connection in m_Connections)
        {
            cityIdNext = connection.m_Data.mCityId;
            // The key puts the smaller id first, so the pairs 5→2 and 2→5 both give "2-5" and the
            // shared road is found from either end.
            if (cityIdThis < cityIdNext)
                connectionKey = cityIdThis.ToString() + "-" + cityIdNext.ToString();
            else
                connectionKey = cityIdNext.ToString() + "-" + cityIdThis.ToString();
            // Only the first city of a pair to get here creates the sprite and adds it to both
            // cities' lists. The other city finds the key and skips it, so neither list holds the
            // sprite twice.
            if (!mManager.mConnectionPath.TryGetValue(connectionKey, out sprite))
            {
                Vector3 nextPosition = connection.mCachedTransform.localPosition;
                Vector3 center = 0.5f * (thisPosition + nextPosition);
                // The angle points from this city to the next one; for example, from (0,0) to
                // (0,10) gives atan2(10,0), which is 90 degrees.
                Quaternion angle = Quaternion.Euler(0, 0, Mathf.Atan2(nextPosition.y - thisPosition.y, nextPosition.x - thisPosition.x) * Mathf.Rad2Deg);
                // The x scale is the gap between the two cities, so a sprite between (0,0) and
                // (0,10) gets an x scale of 10. The y scale is the manager's line width.
                Vector3 scale = new Vector3(Vector3.Distance(thisPosition, nextPosition), mManager.m_ConnectWidth, 1);
                sprite = CocUIUtility.CreateInstance(mManager.m_PrefabConnect, mManager.m_RootConnect, center, angle, scale);
                mManager.mConnectionPath.Add(connectionKey, sprite);
                sprite.color = new Color(0.34f, 0.28f, 0.21f, 0.8f);

                mConnectionPath.Add(sprite);
                connection.mConnectionPath.Add(sprite);
            }
        }
    }

    public void InitConnectionAppearance()
    {
        var reachPath = m_Data.ReachPath;
        if (reachPath != null && reachPath.Count > 0)
        {
            foreach (var path in reachPath)
            {
                if (path.Length < 2)
                    continue;
                // Each pair of neighbouring ids is one segment, so the path [1,4,7] colours "1-4"
                // and "4-7" green. A pair with no sprite is skipped.
                for (int i = 1; i < path.Length; i++)
                {
                    int pathA = path[i - 1];
                    int pathB = path[i];

                    string connectionKey;
                    if (pathA < pathB)
                        connectionKey = pathA.ToString() + "-" + pathB.ToString();
                    else
                        connectionKey = pathB.ToString() + "-" + pathA.ToString();

                    UISprite sprite;
                    if (mManager.mConnectionPath.TryGetValue(connectionKey, out sprite))
                        sprite.color = new Color(0, 1, 0);
                }
            }
        }
    }

    public void InitAppearance()
    {
        var data = m_Data;
        var reachPath = data.ReachPath;

        CocUIUtility.SetLabelColor(m_OccupyName, new Color(56f / 255f, 48f / 255f, 35f / 255f), new Color(46f / 255f, 38f / 255f, 25f / 255f, 0.1f));
        m_OccupyName.cachedTransform.localScale = new Vector3(18, 18, 1);

        if (reachPath == null || reachPath.Count == 0)
            mSelectable = false;

        m_OccupyName.text = m_Data.Name;
        
        // Set city status
        if (data.mForceID != EFObjectID.FCID_NONE)
        {
            m_UnionName.gameObject.SetActive(true);
            m_UnionName.text = EFUtility.GetForceName(data.mForceID);
            m_UnionBanner.gameObject.SetActive(true);
            m_UnionBanner.spriteName = EFUtility.GetForceIcon(data.mForceID);
        }
        else
        {
            m_UnionName.gameObject.SetActive(false);
            m_UnionBanner.gameObject.SetActive(false);
        }

        if (data.mCityStatus == CW2CityData.CityStatus.BeAttack)
        {
            m_FightEffect.SetActive(true);
            // The component is enabled only while the city is under attack, together with the
            // fight effect.
            enabled = true;
        }
        else
        {
            m_FightEffect.SetActive(false);
            enabled = false;
        }
            

        m_SelectableObjects.SetActive(true);
        // A city can be selected only if it has at least one reach path.
        mSelectable = reachPath != null && reachPath.Count > 0;

        mSelected = false;
        m_Selection.SetActive(mSelected);

        string[] icons = { "11", "10", "09", "07", "05" };
        // mTier is used as an index into icons, so it must be 0 to 4; tier 0 gives
        // "centerbuild_11".
        m_CityIcon.spriteName = "centerbuild_" + icons[(int)data.mTier];
        m_CityIcon.MakePixelPerfect();
        UIAtlas.Sprite size = m_CityIcon.GetAtlasSprite();
        // If the atlas stores the sprite rotated, the icon is turned 90 degrees to make up for it.
        if (size.rotated)
            m_CityIcon.cachedTransform.localRotation = Quaternion.Euler(0, 0, 90);
        else
            m_CityIcon.cachedTransform.localRotation = Quaternion.identity;

        InitConnectionAppearance();
    }

    internal bool Reachable
    {
        get { return mSelectable; }
    }

    void OnDestroy()
    {
        mManager.__Debug_PushCD__(m_Data.mCityId);
    }

    /// <summary>
    /// OnClick does no selection work itself; it hands this city to the manager, which decides what
    /// to select and calls back into OnSelected or OnUnselected.
    /// </summary>
    void OnClick()
    {
        mManager.SelectCity(this);
    }

    public void OnSelected()
    {
        mSelected = true;
        m_Selection.SetActive(true);
    }

    public void OnUnselected()
    {
        mSelected = false;
        m_Selection.SetActive(false);
    }
}
