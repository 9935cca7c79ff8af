/*
 * Runs the shop window as a lazily created singleton. Init fills the resource counters, opens the
 * window and shows the top-level menu. Catalog buttons route through Goto2ndMenu, which shows the
 * matching card list and asks ShopItemDatabase to refresh its cards, keeping the returned process
 * so it can be stopped later. While the shop is open, enabled cameras that render none of the
 * layers in a fixed mask are switched off. OnClose turns those cameras back on, destroys the
 * building and other cards, stops any pending card process and destroys the window.
 */
using System.Collections;
using System.Collections.Generic;
using COCLocalization;
using UnityEngine;

public class ShopUI : CocUIBase 
{
    private static ShopUI _instance = null;
    /// <summary>
    /// Returns null while TutWidgetReference.sInstance is missing; otherwise it builds the shop
    /// from the ShopUIRoot resource on first access and reuses it afterwards.
    /// </summary>
    public static ShopUI instance 
    { 
        get 
        { 
            if(null == _instance)
            {
                if (null == TutWidgetReference.sInstance)
                {
                    return null;
                }
                if (_instance == null) 
                {
                    _instance = CocUIUtility.CreateUI<ShopUI>("ShopUIRoot");
                }
            }
            return _instance; 
        } 
    }

    static Dictionary<string, int> gk;
    public UILabel m_TitleText;
    public GameObject m_1ndMenuRoot;
    public GameObject m_2ndMenuRoot;
    public GameObject m_2ndMenuItemsRootPanel;
    public UIGrid m_2ndMenuItemsGrid;
    public UILabel m_DiamondCount;
    public UILabel m_GoldCount;
    public UILabel m_FoodCount;
    public UILabel m_RedCount;
    public UILabel m_MedalCount;
    public GameObject normalPart;
    public GameObject redPart;
    public GameObject medalPart;  
    public ShopItemCard_Building m_ShopItemCardBuildingPrefab;
    public ShopItemCard_Other m_ShopItemCardOtherPrefab;
    public ShopItemCard_OtherGift m_ShopItemCardOtherGiftPrefab;

    private List<ShopItemCard> mShopItemCards_Building = new List<ShopItemCard>();
    private List<ShopItemCard> mShopItemCards_Treasure = new List<ShopItemCard>();
    private List<ShopItemCard> mShopItemCards_Other = new List<ShopItemCard>();

    /// <summary>
    /// Holds the cameras switched off by OnOpenComplete, so OnClose re-enables exactly those and no
    /// others.
    /// </summary>
    private List<Camera> mDisabledCameras = new List<Camera>();
    private DeferredCardsCreator.IProcess mDCCProcessShop = null;

    /// <summary>
    /// Reads the gem, gold and food counts from the current player.
    /// </summary>
    public void Init()
    {
        PlayerData data = XCPlayerManager.instance.Player;
        Init(data.GetGem(), data.GetGold(), data.GetFood());
    }


    /// <summary>
    /// The counters are set first, then the window opens, and then the top-level menu is shown.
    /// </summary>
    public void Init(int diamond, int gold, int food)
    {
        SetResource(diamond, gold, food);
        Open();
        OnInitReutrnClick();
    }
    
    protected override void OnOpenComplete()
    {
        // An enabled camera whose cullingMask shares no bit with this mask is disabled and
        // recorded. Cameras that render any of these layers, or that are already off, are left
        // alone.
        int renderedHardLayers = 6144;
        var cameras = Camera.allCameras;
        foreach (var cam in cameras)
        {
            if (!cam.enabled)
                continue;
            if ((cam.cullingMask & renderedHardLayers) != 0)
                continue;
            cam.enabled = false;
            mDisabledCameras.Add(cam);
        }
    }

    /// <summary>
    /// Cards are destroyed and their lists cleared so the next open starts empty, and the cameras
    /// recorded when the window opened are turned back on.
    /// </summary>
    protected override void OnClose()
    {
        foreach (var card in mShopItemCards_Building)
        {
            GameObject.Destroy(card.gameObject);
        }
        mShopItemCards_Building.Clear();

        foreach (var card in mShopItemCards_Other)
        {
            GameObject.Destroy(card.gameObject);
        }
        mShopItemCards_Other.Clear();

        foreach (var cam in mDisabledCameras)
        {
            cam.enabled = true;
        }
        mDisabledCameras.Clear();

        if (mDCCProcessShop != null)
        {
            mDCCProcessShop.Stop();
            mDCCProcessShop = null;
        }

        // Destroying the window's own GameObject makes the static instance compare equal to null
        // through Unity's equality operator, so the next access to instance creates a new window.
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Closing through this button discards backButtonCallback without calling it.
    /// </summary>
    public void OnCloseClick()
    {
        if (backButtonCallback != null)
        {
            backButtonCallback = null;
        }

        Close();
    }

    public delegate void BackButtonCallback();
    public BackButtonCallback backButtonCallback;
    public void OnInitReutrnClick()
    {
        Goto2ndMenu("Shop");
    }

    /// <summary>
    /// With a callback, the shop closes first, then the callback runs once and is cleared; without
    /// one, the view goes back to the top-level menu.
    /// </summary>
    public void OnReturnClick()
    {
        if (backButtonCallback != null)
        {
            Close();
            backButtonCallback();
            backButtonCallback = null;
        }
        else
        {
            Goto2ndMenu("Shop");
        }
    }

    /// <summary>
    /// Opens the Treasure catalog at once when empire gift config is already loaded or no empire
    /// gift event exists. Otherwise it collects the ids of non-hidden treasure items and sends
    /// EvGetUnionGiftConfig with OnTreasureClickRetHandle, which opens the catalog and ignores its
    /// bool argument.
    /// </summary>
    public void OnTreasureClick()
    {
        //检查是否是代金卷身份
        if(XCPlayerManager.instance.mEmpireGiftConfigData.Count > 0 || XCPlayerManager.instance.GetEmpireGiftEvent() == null)
        {
            OnTreasureClickRetHandle(true);
            return;
        }

        List<ShopItemDatabase.ItemBase> treasureList = ShopItemDatabase.GetItemIdsByCatalog("Treasure");
        ArrayList ids = new ArrayList();
        foreach(var treasure in treasureList)
        {
            // Only ItemTreasure entries are considered, and their ids are stored as ints in an
            // untyped ArrayList.
            if(treasure is ShopItemDatabase.ItemTreasure)
            {
                var tdata = ShopItemDatabase.GetTreasure(treasure.Id);
                if(!tdata.m_Hide)
                {
                    ids.Add((int)tdata.m_Id);
                }
            }
        }
 
        new EvGetUnionGiftConfig(OnTreasureClickRetHandle,ids, true);
    }

    void OnTreasureClickRetHandle(bool ret)
    {
        Goto2ndMenu("Treasure");
    }
    
    public void OnResourcesClick()
    {
        Goto2ndMenu("Resources");
    }

    public void OnShieldClick()
    {
        Goto2ndMenu("Shield");
    }

    public void OnArmyClick()
    {
        Goto2ndMenu("Army");
    }

    public void OnDefensesClick()
    {
        Goto2ndMenu("Defenses");
    }

    public void OnDecorationsClick()
    {
        Goto2ndMenu("Decorations");
    }

    public void OnMarketClick()
    {
        Goto2ndMenu("Market");
    }

    public void OnExchangeClick()
    {
        Goto2ndMenu("Exchange");
    }

    public void OnExchangeMedalClick()
    {
        Goto2ndMenu("ExchangeMedal");
    }

    void Goto2ndMenu(string catalog)
    {
        //设置标题右侧的标签文本
        m_TitleText.text = CocUIUtility.ConvertShopCatalog(catalog);

        // The process left over from the previous catalog is stopped before switching, so only one
        // card process is tracked at a time.
        if (mDCCProcessShop != null)
        {
            mDCCProcessShop.Stop();
            mDCCProcessShop = null;
        }
        // Shop stands for the top-level menu: the second-level roots are hidden and the normal
        // currency bar is shown.
        if (catalog == "Shop")
        {
            m_1ndMenuRoot.SetActive(true);
            m_2ndMenuRoot.SetActive(false);
            m_2ndMenuItemsRootPanel.SetActive(false);
            normalPart.SetActive(true);
            redPart.SetActive(false);
            medalPart.SetActive(false);
        }
        else
        {
            m_1ndMenuRoot.SetActive(false);
            m_2ndMenuRoot.SetActive(true);
            m_2ndMenuItemsRootPanel.SetActive(true);

            List<ShopItemCard> currShopItemCards = null;
            List<ShopItemCard> disabledShopItemCards1 = null;
            List<ShopItemCard> disabledShopItemCards2 = null;
            ShopItemCard prefab = null;
            ShopItemCard prefab2 = null;

            // Catalogs share three card lists. The building catalogs use building cards, Treasure
            // uses its own list with an extra gift prefab, and the remaining catalogs share the
            // Other list. The catalog must be one of these names, because the loops below need
            // non-null lists.
            switch (catalog)
            {
                case "Defenses":
                case "Resources":
                case "Army":
                case "Decorations":
                    currShopItemCards = mShopItemCards_Building;
                    disabledShopItemCards1 = mShopItemCards_Other;
                    disabledShopItemCards2 = mShopItemCards_Treasure;
                    prefab = m_ShopItemCardBuildingPrefab;
                    prefab2 = null;
                    break;
                case "Treasure":
                    currShopItemCards = mShopItemCards_Treasure;
                    disabledShopItemCards1 = mShopItemCards_Building;
                    disabledShopItemCards2 = mShopItemCards_Other;
                    prefab = m_ShopItemCardOtherPrefab;
                    prefab2 = m_ShopItemCardOtherGiftPrefab;
                    break;
                case "Shield":
                case "Market":
                case "Exchange":
                case "ExchangeMedal":
                    currShopItemCards = mShopItemCards_Other;
                    disabledShopItemCards1 = mShopItemCards_Building;
                    disabledShopItemCards2 = mShopItemCards_Treasure;
                    prefab = m_ShopItemCardOtherPrefab;
                    prefab2 = null;
                    break;
            }

            // The two lists of other catalogs are hidden and the current list is shown before the
            // refresh, so the shared grid shows only one catalog's cards.
            foreach (var card in disabledShopItemCards1)
            {
                card.gameObject.SetActive(false);
            }
            foreach (var card in disabledShopItemCards2)
            {
                card.gameObject.SetActive(false);
            }

            foreach (var card in currShopItemCards)
            {
                card.gameObject.SetActive(true);
            }

            //刷新商店条目卡片
            mDCCProcessShop = ShopItemDatabase.RefreshItemCardObjects(currShopItemCards, m_2ndMenuItemsGrid, catalog, prefab, prefab2, m_2ndMenuItemsRootPanel.GetComponent<UIDraggablePanel>());
            
            // The currency bar follows the catalog: ExchangeMedal shows the medal bar, Exchange
            // shows the red bar, and every other catalog shows the normal bar.
            if (catalog == "ExchangeMedal")
            {
                normalPart.SetActive(false);
                redPart.SetActive(false);
                medalPart.SetActive(true);
            }
            else if (catalog == "Exchange")
            {
                normalPart.SetActive(false);
                redPart.SetActive(true);
                medalPart.SetActive(false);
            }
            else
            {
                normalPart.SetActive(true);
                redPart.SetActive(false);
                medalPart.SetActive(false);
            }

        }
    }

    /// <summary>
    /// Diamond, gold and food come from the arguments, while the red and medal counts are read
    /// directly from EmpireTaskExtraData and the current player.
    /// </summary>
    void SetResource(int diamond, int gold, int food)
    {
        m_DiamondCount.text = diamond.ToString();
        m_GoldCount.text = gold.ToString();
        m_FoodCount.text = food.ToString();
        m_RedCount.text = EmpireTaskExtraData.Instance.EventScore.ToString();
        m_MedalCount.text = XCPlayerManager.instance.Player.TotleMedalNum.ToString();
    }
}
