/*
 * Draws one city on the city war map and keeps its look in sync with its CWCityData. CWCityManager
 * sets each city up in three passes. Init places the city and links its neighbour cities,
 * InitConnection builds one shared road sprite for each pair of linked cities, and InitAppearance
 * redraws labels, banner, status and selection state, then colours reachable roads. The road
 * sprites live in the manager's mConnectionPath dictionary under a "low-high" id key, and each
 * endpoint city also holds them in its own list. While a shield or attack timer is running, the
 * component stays enabled so LateUpdate can count the timer down.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CWCity : MonoBehaviour
{
    public CWCityData m_Data;
    /// <summary>
    /// Rebuilt by Init from m_Data.m_ConnectedCities, so any value set in the Inspector is
    /// replaced.
    /// </summary>
    public CWCity[] m_Connections;
    public UILabel m_OccupyName;
    public UILabel m_UnionName;
    public UISprite m_UnionBanner;
    public GameObject m_Selection;
    public UISprite m_CityIcon;
    public UISprite m_StateIcon;
    public GameObject m_FightEffect;
    public GameObject m_FireEffect;
    public GameObject m_SelectableObjects;
    public GameObject m_Clouds;


    [System.NonSerialized]  public Transform mCachedTransform;
    /// <summary>
    /// Road sprites that touch this city. Each one is shared with the neighbour city and with the
    /// manager's dictionary.
    /// </summary>
    [System.NonSerialized]  public List<UISprite> mConnectionPath = new List<UISprite>();
    [System.NonSerialized]  public CWCityManager mManager;

    [System.NonSerialized]  bool mSelected;
    [System.NonSerialized]  bool mSelectable;
    /// <summary>
    /// Seconds left on the shield or attack timer. LateUpdate counts it down each frame.
    /// </summary>
    [System.NonSerialized]  float mStateIconRemainTime;

    /// <summary>
    /// Needs manager.mCities to be fully filled before it is called, because neighbours are looked
    /// up by predefined id. The position is the predefined map position multiplied by scale.
    /// </summary>
    public void Init(CWCityManager manager, float scale)
    {
        mManager = manager;
        mCachedTransform = transform;
        name = m_Data.Name;
        mCachedTransform.localPosition = m_Data.mPredefinedData.m_Position * scale;

        CWCityData cityData = m_Data;
        m_Connections = new CWCity[cityData.m_ConnectedCities.Length];
        mConnectionPath.Clear();
        for (int i = 0; i < m_Connections.Length; ++i)
        {
            CWCityData connectedCityData = cityData.m_ConnectedCities[i];
            // Predefined ids start at 1, so id 1 maps to mCities[0].
            m_Connections[i] = manager.mCities[connectedCityData.mPredefinedData.m_Id - 1];
        }
        
        m_FightEffect.SetActive(false);
        m_FireEffect.SetActive(false);
    }

    /// <summary>
    /// Must run after every city's Init, because it reads each neighbour's cached transform
    /// position.
    /// </summary>
    public void InitConnection()
    {
        CWCityData selfData = m_Data;
        int selfDataId = selfData.mCityId;

        int undirectedDataId;
        UISprite pathUI;
        string idSplit;

        Vector3 posSelf = mCachedTransform.localPosition;

        // The key puts the smaller id first, so cities 7 and 3 both produce "3-7". The first city
        // to reach that pair creates the sprite, and the other city finds it already in the
        // dictionary and skips it.
        foreach (CWCity connectedCity in m_Connections)
        {
            undirectedDataId = connectedCity.m_Data.mCityId;
            if (selfDataId < undirectedDataId)
            {
                idSplit = selfDataId.ToString() + "-" + undirectedDataId.ToString();
            }
            else
            {
                idSplit = undirectedDataId.ToString() + "-" + selfDataId.ToString();
            }

            if (!mManager.mConnectionPath.TryGetValue(idSplit, out pathUI))
            {
                Vector3 posUndirected = connectedCity.mCachedTransform.localPosition;

                // The sprite is centred between the two cities, turned to face along the line
                // between them, and stretched to their distance. For example, cities at (0,0) and
                // (100,100) give centre (50,50), angle 45° and length about 141.4.
                Vector3 localPosition = 0.5f * (posSelf + posUndirected);
                Quaternion localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(posUndirected.y - posSelf.y, posUndirected.x - posSelf.x) * Mathf.Rad2Deg);
                Vector3 localScale = new Vector3(Vector3.Distance(posSelf, posUndirected), mManager.m_ConnectWidth, 1f);
                pathUI = CocUIUtility.CreateInstance<UISprite>(
                    mManager.m_PrefabConnect,
                    mManager.m_RootConnect,
                    localPosition,
                    localRotation,
                    localScale
                    );

                mManager.mConnectionPath.Add(
                    idSplit,
                    pathUI
                    );

                pathUI.color = new Color(0.34f, 0.28f, 0.21f, 0.8f);

                // Both endpoints record the sprite, even though only this city created it.
                mConnectionPath.Add(pathUI);
                connectedCity.mConnectionPath.Add(pathUI);
            }
        }
    }

    /// <summary>
    /// Colours every road on each reach path green. A path [2,5,9] lights "2-5" and "5-9". Paths
    /// with fewer than two ids are skipped, and any pair with no sprite in the dictionary is
    /// ignored.
    /// </summary>
    public void InitConnectionAppearance()
    {
        List<int[]> reachPath = m_Data.ReachPath;
        if (reachPath == null || reachPath.Count == 0)
        {
            return;
        }

        foreach (int[] path in reachPath)
        {
            if (path.Length < 2)
            {
                continue;
            }

            for (int i = 1; i != path.Length; ++i)
            {
                int idLast = path[i - 1];
                int idNext = path[i];

                string idSplit = idLast < idNext ? idLast.ToString() + "-" + idNext.ToString() : idNext.ToString() + "-" + idLast.ToString();
                UISprite pathSprite;
                if (mManager.mConnectionPath.TryGetValue(idSplit, out pathSprite))
                {
                    pathSprite.color = new Color(0f, 1f, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Can be called again at any time, after server updates or a world reload. It also resets the
    /// selection highlight.
    /// </summary>
    public void InitAppearance()
    {
        CWCityData data = m_Data;

        List<int[]> reachPath = data.ReachPath;

        // Despite its name, this flag marks an unowned city with no reach path. Such a city gets
        // clouds and no selectable objects, and the method returns early once the shared label and
        // status work is done.
        bool bSelectable = false;
        if (data.IsMine)
        {
            CocUIUtility.SetLabelColor(m_OccupyName, new Color(0f, 1f, 1f), new Color(0.18f, 0.15f, 0.1f));
            m_OccupyName.cachedTransform.localScale = new Vector3(22f, 22f, 1f);
        }
        else if (data.IsCollegueOccupied)
        {
            CocUIUtility.SetLabelColor(m_OccupyName, new Color(0.48f, 0.79f, 0f), new Color(0.18f, 0.15f, 0.1f));
            m_OccupyName.cachedTransform.localScale = new Vector3(18f, 18f, 1f);
        }
        else
        {
            CocUIUtility.SetLabelColor(m_OccupyName, new Color(0.22f, 0.19f, 0.14f), new Color(0.18f, 0.15f, 0.1f, 0.1f));
            m_OccupyName.cachedTransform.localScale = new Vector3(18f, 18f, 1f);
            if (reachPath == null || reachPath.Count == 0)
            {
                mSelectable = false;
                m_SelectableObjects.SetActive(false);
                m_Clouds.SetActive(true);
                bSelectable = true;
            }
        }
        // For NPC cities the label shows the GameObject name, which Init set to the city's data
        // name.
        m_OccupyName.text = data.mIsNPC ? name : data.mOwner.mName;


        if (data.mEmpire == null)
        {
            m_UnionName.text = string.Empty;
            m_UnionBanner.gameObject.SetActive(false);
        }
        else
        {
            m_UnionName.gameObject.SetActive(true);
            m_UnionName.text = data.mEmpire.mName;

            m_UnionBanner.gameObject.SetActive(true);
            m_UnionBanner.spriteName = "ES" + data.mEmpire.mBanner;
            m_UnionBanner.MakePixelPerfect();
        }

        if (data.IsProtected)
        {
            m_FightEffect.SetActive(false);
            m_StateIcon.enabled = true;
            m_StateIcon.spriteName = "V2-Shield";
            m_StateIcon.MakePixelPerfect();
            enabled = true;
            // The shield time is cut to whole seconds. Setting enabled to true starts LateUpdate
            // counting it down.
            mStateIconRemainTime = (int)data.ProtectRemainTime;
        }
        else if (data.IsAttacked)
        {
            m_StateIcon.enabled = false;
            m_FightEffect.SetActive(true);
            enabled = true;
            // The attack timer ends at attack start plus the predefined protect duration, measured
            // against server time.
            mStateIconRemainTime = data.mAttackStartTime + CityWarPredefinedData.Instance.m_AttackProtectDuration - EFGlobal.ServerTimeStamp;
        }
        else
        {
            m_FightEffect.SetActive(false);
            m_StateIcon.enabled = false;
            // With no timer running, the component is disabled so LateUpdate stops.
            enabled = false;
        }

        CWCityTierData tierData = data.mTierData;
        if (tierData != null)
        {
            // Fire shows once defense is at or below 45% of the tier maximum. For example, 450 of
            // 1000 gives 0.45, which shows fire.
            m_FireEffect.SetActive(((float)data.mDefense / (float)tierData.m_MaxDefense) <= 0.45f);
        }

        if (bSelectable)
        {
            return;
        }


        m_SelectableObjects.SetActive(true);
        m_Clouds.SetActive(false);

        mSelectable = true;
        mSelected = false;
        m_Selection.SetActive(mSelected);

        // The town centre level is padded to two digits: level 7 gives "centerbuild_07".
        m_CityIcon.spriteName = "centerbuild_" + data.mOwner.mTownCenterLevel.ToString("D2");
        m_CityIcon.MakePixelPerfect();
        UIAtlas.Sprite iconAtlasSprite = m_CityIcon.GetAtlasSprite();
        // When the atlas stores the sprite rotated, the icon is turned 90° so it still appears
        // upright.
        if (iconAtlasSprite.rotated)
        {
            m_CityIcon.cachedTransform.localRotation = Quaternion.Euler(0f, 0f, 90f);
        }
        else
        {
            m_CityIcon.cachedTransform.localRotation = Quaternion.identity;
        }


        InitConnectionAppearance();
    }

    /// <summary>
    /// Runs only while the component is enabled, meaning a shield or attack is active. When the
    /// timer reaches zero it hides the icon and the fight effect and disables itself.
    /// </summary>
    void LateUpdate()
    {
        mStateIconRemainTime -= Time.deltaTime;
        if (mStateIconRemainTime <= 0f)
        {
            m_StateIcon.enabled = false;
            enabled = false;
            m_FightEffect.SetActive(false);
        }
    }

    /// <summary>
    /// True only after InitAppearance has run its full, non-clouded path.
    /// </summary>
    internal bool Reachable { get { return mSelectable; } }

    /// <summary>
    /// Click handler for this city. It hands the click to the manager, which toggles the selection.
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
