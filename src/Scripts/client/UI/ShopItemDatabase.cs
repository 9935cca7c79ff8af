/*
 * Builds and serves the shop catalog. The Data property loads the predefined shop data on first
 * use, and InitShopItemDatabase turns its lists into ItemBase subclasses stored under string
 * catalog keys. RefreshItemCardObjects then fills UI cards for one catalog. Each item fills a
 * ShopItemCard through CreateCard and handles a buy through OnPurchase, which either acts at once
 * or opens a prompt whose Confirm callback makes the change. Static state is shared: sData caches
 * the data, sDictData holds the lists, and sCachedBuildingOverview is refreshed by each card
 * refresh; InitShopItemDatabase must run first, because sDictData is created only there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CustomPlugins;

public class ShopItemDatabase
{
	/// <summary>
	/// Maps a catalog name to its item list. InitShopItemDatabase fills it under the keys Defenses,
	/// Army, Resources, Decorations, Treasure, Shield, Market, Exchange and ExchangeMedal; until
	/// then it is null.
	/// </summary>
	private static Dictionary<string, List<ItemBase>> sDictData;
	/// <summary>
	/// Holds the result of the first successful load, which every later Data access reuses.
	/// </summary>
	private static ShopItemPredefinedData sData;
    public static ShopItemPredefinedData Data
    {
        get
        {
            // Loads only while the cache is empty, so a null result from the loader leads to
            // another load on the next access.
            if (sData == null)
            {
                sData = GameDataLoader.Load<ShopItemPredefinedData>("ShopItems");
            }

            return sData;
        }
    }
    /// <summary>
    /// Scans the treasure entries in order and returns the first one whose id matches, or null when
    /// none does. Hidden entries are found too, although InitShopItemDatabase leaves them out of
    /// the Treasure catalog.
    /// </summary>
    public static ShopItemPredefinedData.Treasure GetTreasure(EFObjectID shopID)
    {
        foreach (var treasure in ShopItemDatabase.Data.m_Treasure)
        {
            if (treasure.m_Id == shopID)
            {
                return treasure;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the rate of the first entry whose platform equals Config.Site, so if two entries
    /// share a platform the earlier one wins.
    /// </summary>
    public static float exchangeRate
    {
        get
        {
            float rate = 1; //预防没有找到对应的参数

            foreach (ShopItemPredefinedData.ExchangeRate er in Data.m_ExchangeRate)
            {
                if (er.platform == Config.Site)
                {
                    rate = er.rate;
                    break;
                }
            }

            return rate;
        }
    }

    /// <summary>
    /// 一些出售物品的父类，提供通用接口
    /// 尽量不要在此父类加入自己独有的属性（子类强转丑陋）
    /// </summary>
    public abstract class ItemBase
    {
        /// <summary>
        /// Each subclass constructor sets this. It forms the localization keys for Name and Desc,
        /// and several items send it with a purchase.
        /// </summary>
        protected EFObjectID mId;

        #region Create

        /// <summary>
        /// 复制一份卡片
        /// </summary>
        /// <param name="card">the card need to fill</param>
        public abstract ShopItemCard CreateCard(ShopItemCard card);

        /// <summary>
        /// Create new copy of card with prefab
        /// </summary>
        public virtual ShopItemCard CreateCard(ShopItemCard prefab, Transform parent, UIDraggablePanel dgPanel)
        {
            // Instantiates the prefab under parent, attaches it to the draggable panel, then lets
            // the abstract overload fill it. New cards therefore go through the same fill step as
            // reused ones, including any count update a subclass does there.
            ShopItemCard newCard = CocUIUtility.CreateInstance(prefab, parent);
            CocUIUtility.SetDraggablePanel(newCard, dgPanel);
            CreateCard(newCard);
            return newCard;
        }
        #endregion

        #region Properites
        internal EFObjectID Id
        {
            get { return mId; }
        }

        /// <summary>
        /// 获取名字
        /// </summary>
        internal string Name
        {
            // The key is "IN_" joined to the id's string form, so an id whose string is X gives
            // the key IN_X.
            get { return COCLocalization.L.GetString("IN_" + mId); }
        }

        /// <summary>
        /// 获取描述（如果没有找到就返回名字）
        /// </summary>
        internal string Desc
        {
            get
            {
                string result = COCLocalization.L.GetString("INTRO_" + mId);
                // Only a null result falls back to Name; any other string, even an empty one, is
                // returned as it is.
                return result == null ? Name : result;
            }
        }
        #endregion

        /// <summary>
        /// 当有物品购买时，触发
        /// </summary>
        /// <returns>True 代表被动触发  False代表等待对话框触发</returns>
        public abstract bool OnPurchase(int dzType, int dzCount);

    }

    /// <summary>
    /// 出售物品中出售建筑物的类
    /// </summary>
    public class ItemBuilding : ItemBase
    {
        /// <summary>
        /// False for items made by the constructor and true only for those made by NewDecoration,
        /// which InitShopItemDatabase uses just for the Decorations list.
        /// </summary>
        public bool m_IsDecoration;

        public ItemBuilding(EFObjectID id)
        {
            mId = id;
            m_IsDecoration = false;
        }

        /// <summary>
        /// 创建装饰物品
        /// </summary>
        public static ItemBuilding NewDecoration(EFObjectID id)
        {
            return new ItemBuilding(id) { m_IsDecoration = true };
        }

        #region override
        public override ShopItemCard CreateCard(ShopItemCard card)
        {
            // Fills the given card in place and returns that same instance.
            card.Init(this, true);
            return card;
        }

        public override bool OnPurchase(int dzType, int dzCount)
        {
            //0. 判断是否为buildScene
            XCBuildSceneManager buildScene = EFCamera.instance.activeSceneManager as XCBuildSceneManager;
            // Outside the build scene no building is placed, but the purchase still reports true.
            if (buildScene == null)
            {
                return true;
            }

            //1. 创建一个新的建筑物
            buildScene.OnCreate(mId, EFCamera.instance.GetCenter());
            // The new building was handed to the build scene at the camera center; the result does
            // not depend on that call.
            return true;
        }
        #endregion
    };

	#region New Goods
	#region ItemTreasure
	/// <summary>
	/// ShopItem规定为玩家可购买的物品，包括建筑物，也包括类似直接加钱加宝石的特殊物品
	/// </summary>
    public class ItemTreasure : ItemBase
    {
        /// <summary>
        /// Gem prompt callback for resource-for-gem trades. It takes the income and cost as int
        /// arguments when the buy is clicked, so later changes to the item's own counts do not
        /// reach it.
        /// </summary>
        private class CConfirmUseDiamond : GemPromptBox.IConfirmUseDiamond, GemPromptBox.IConfirmUseDiamondWR
        {
            private Resource mIncomeResource;
            private WorseInt mIncomeCount;
            private WorseInt mOutgoCount;

            public CConfirmUseDiamond(Resource res, int incomeCount, int outgoCount)
            {
                mIncomeResource = res;
                mIncomeCount = incomeCount;
                mOutgoCount = outgoCount;
            }

            #region IConfirmUseDiamond
            /// <summary>
            /// Explicit implementation, reachable only through the IConfirmUseDiamondWR interface;
            /// it returns EFUtility.EXR for the income resource.
            /// </summary>
            int GemPromptBox.IConfirmUseDiamondWR.UDR()
            {
                return EFUtility.EXR(mIncomeResource);
            }

            public void Confirm()
            {
                // Only gold and food incomes are applied and logged; with any other income
                // resource Confirm just closes the shop.
                switch (mIncomeResource)
                {
                    case Resource.RESOURCE_Gold:
                    case Resource.RESOURCE_Food:
                        // Applies the income count to the resource and tags HarvestResource.ES_Gem
                        // as its source.
                        EFCamera.instance.buildSceneManager.ChangeResource(mIncomeResource, mIncomeCount, HarvestResource.ES_Gem);
                        // Logs the town center level, the resource name and the gem count, all as
                        // strings.
                        FlurryManager.LogEvent(FlurryManager.EventType.ExchangeResource, EFCamera.instance.buildSceneManager.townCenter.level.ToString(), mIncomeResource.ToString(), mOutgoCount.ToString());
                        break;
                }
                // Runs after the switch, so the shop closes for every income resource.
                ShopUI.instance.OnCloseClick();
            }

            public int payDiamondCount
            {
                get { return mOutgoCount; }
            }
            #endregion
        }

        /// <summary>
        /// Request handed to EFIABOperate.PurchaseDiamond for string-priced diamond treasures;
        /// itemId gives the treasure id's string form.
        /// </summary>
        private class CPurchaseDiamond : EFIABOperate.IRequest
        {
            private ItemTreasure mTreasure;

            internal CPurchaseDiamond(ItemTreasure treasure)
            {
                mTreasure = treasure;
            }

            #region IRequest
            public string itemId
            {
                get { return mTreasure.Id.ToString(); }
            }

            /// <summary>
            /// Acts the same whether or not success is set: it forces a sync, stores the treasure
            /// in EFGlobal.instance.mTreasure, and only then calls SDKProxy.Pay with it.
            /// </summary>
            public void Done(bool success)
            {
                EFGameManager.ForceSync();

                EFGlobal.instance.mTreasure = mTreasure;
                SDKProxy.Pay(mTreasure);
            }
            #endregion
        }


        /// <summary>
        /// mOutgoResource and mOutgoCount give an in-game price and are used only while
        /// mOutgoString is null. Once mOutgoString is set, it is the price shown and IsIABTreasure
        /// is true.
        /// </summary>
        protected Resource mOutgoResource;
        protected Resource mIncomeResource;
        protected WorseInt mOutgoCount;
        protected WorseInt mIncomeCount;
        protected string mOutgoString;
        public string mIconName;
        /// <summary>
        /// Both sale values stay 0 when the five-argument constructor is used, since it does not
        /// set them.
        /// </summary>
        protected float mOrgSale;
        protected float mNowSale;

        /// <summary>
        /// Resource-priced: mOutgoString stays null, so OnPurchase checks the player's balance of
        /// outgoRes.
        /// </summary>
        public ItemTreasure(EFObjectID id, Resource outgoRes, int outgoCount, Resource incomeRes, int incomeCount, string icon, float orgSale, float nowSale)
        {
            mId = id;
            mOutgoResource = outgoRes;
            mIncomeResource = incomeRes;
            mOutgoCount = outgoCount;
            mIncomeCount = incomeCount;
            mOutgoString = null;
            mIconName = icon;
            mOrgSale = orgSale;
            mNowSale = nowSale;
        }

        /// <summary>
        /// String-priced: OnPurchase takes the IAB branch and does no balance check.
        /// </summary>
        public ItemTreasure(EFObjectID id, string outgoCount, Resource incomeRes, int incomeCount, string icon, float orgSale, float nowSale)
        {
            mId = id;
            mOutgoString = outgoCount;
            mIncomeResource = incomeRes;
            mIncomeCount = incomeCount;
            mOutgoResource = Resource.RESOURCE_Gold;    //dummy
            mOutgoCount = 0;
            mIconName = icon;
            mOrgSale = orgSale;
            mNowSale = nowSale;
        }
        /// <summary>
        /// Same as the string-priced constructor, but reads every value from a predefined Treasure
        /// entry.
        /// </summary>
        public ItemTreasure(ShopItemPredefinedData.Treasure treasure)
        {
            mId = treasure.m_Id;
            mOutgoString = treasure.m_Out;
            mIncomeResource = treasure.m_Resource;
            mIncomeCount = treasure.m_In;
            mOutgoResource = Resource.RESOURCE_Gold;    //dummy
            mOutgoCount = 0;
            mIconName = treasure.m_Icon;
            mOrgSale = treasure.m_Org;
            mNowSale = treasure.m_Now;
        }
        /// <summary>
        /// String-priced with no sale arguments, so mOrgSale and mNowSale keep their default of 0.
        /// </summary>
        public ItemTreasure(EFObjectID id, string outgoCount, Resource incomeRes, int incomeCount, string icon)
        {
            mId = id;
            mOutgoString = outgoCount;
            mIncomeResource = incomeRes;
            mIncomeCount = incomeCount;
            mOutgoResource = Resource.RESOURCE_Gold;    //dummy
            mOutgoCount = 0;
            mIconName = icon;
        }

        #region override
        public override ShopItemCard CreateCard(ShopItemCard card)
        {
            card.Init(this, true);
            return card;
        }

        public override bool OnPurchase(int dzType, int dzCount)
        {
            bool success = false;
            // Three outcomes. A string price with diamond income starts an IAB request and returns
            // false. A string price with any other income returns true. A resource price returns
            // whether the balance is enough, except that an affordable diamond price opens the gem
            // prompt, returns false, and leaves the change to CConfirmUseDiamond.Confirm.
            if (mOutgoString != null)
            {
                if (mIncomeResource == Resource.RESOURCE_Diamond)
                {
                    EFIABOperate.PurchaseDiamond(new CPurchaseDiamond(this));
                }
                else
                {
                    success = true;
                }
            }
            else
            {
                // Every balance check in this file passes the cost negated; for example, a price
                // of 50 is checked as -50.
                success = EFCamera.instance.buildSceneManager.HasEnoughResource(mOutgoResource, -mOutgoCount);
                if (mOutgoResource == Resource.RESOURCE_Diamond && success)
                {
                    success = false;
                    // Result is forced to false because the trade now waits for the prompt's
                    // Confirm.
                    BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(new CConfirmUseDiamond(mIncomeResource, mIncomeCount, mOutgoCount));
                }
            }
            return success;
        }
        #endregion

        #region Properites
        public Resource OutgoResource
        {
            get { return mOutgoResource; }
        }

        public Resource IncomeResource
        {
            get { return mIncomeResource; }
        }

        public string OutgoCount
        {
            // Returns the string price if one is set, otherwise the numeric count as text, for
            // example "120".
            get { return mOutgoString == null ? mOutgoCount.ToString() : mOutgoString; }
        }

        public int OutgoCountValue
        {
            // String-priced items give 0 here, because their constructors set the numeric count to
            // 0.
            get { return (int)mOutgoCount; }
        }

        public string IncomeCount
        {
            get { return mIncomeCount.ToString(); }
        }

        public int IncomeCountValue
        {
            get { return (int)mIncomeCount; }
        }

        public float orgSale
        {
            get { return mOrgSale; }
        }

        public float nowSale
        {
            get { return mNowSale; }
        }

        public bool IsIABTreasure
        {
            // True exactly when a string price was given, which is also the first branch
            // OnPurchase tests.
            get { return mOutgoString != null; }
        }
        #endregion
    };

    /// <summary>
    /// 永久有效，但是基于玩家的资源来计算出售价格
    /// 仅通过宝石购买金币与圣水的物品
    /// </summary>
    public class ItemTreasurePer : ItemTreasure
    {
        /// <summary>
        /// The fraction of storage capacity to buy. InitShopItemDatabase builds this class only for
        /// fractions below 1.
        /// </summary>
        private float mIncomePerValue;

        /// <summary>
        /// The counts passed to the base are replaced by UpdateResCount each time a card is filled,
        /// so their values matter only before the first CreateCard.
        /// </summary>
        public ItemTreasurePer(EFObjectID id, Resource outgoRes, Resource incomeRes, float incomePer, string icon)
            : base(id, outgoRes, int.MaxValue, incomeRes, int.MinValue, icon, 0.0f, 0.0f)
        {
            mIncomePerValue = incomePer;
        }

        #region override
        public override ShopItemCard CreateCard(ShopItemCard card)
        {
            // Recomputes both counts from the player's current storage before filling, so each
            // refresh prices the present state.
            UpdateResCount();
            return base.CreateCard(card);
        }
        #endregion

        #region private
        /// <summary>
        /// Income is the fraction of capacity, truncated, and it becomes 0 if it exceeds the free
        /// space. With a fraction of 0.25, a max of 10000 and a current of 8000, the count is 2500
        /// against 2000 free, so it drops to 0; with a current of 7000 it stays 2500. Income
        /// resources other than food and gold give 0.
        /// </summary>
        private void UpdateResCount()
        {
            var playerData = XCPlayerManager.instance.Player;
            int max, cur;
            int count = 0;
            switch (mIncomeResource)
            {
                case Resource.RESOURCE_Food:
                    {
                        max = playerData.GetFoodMax();
                        cur = playerData.GetFood();
                        count = (int)(mIncomePerValue * max);
                        if (count > max - cur)
                        {
                            count = 0;
                        }
                    }
                    break;

                case Resource.RESOURCE_Gold:
                    {
                        max = playerData.GetGoldMax();
                        cur = playerData.GetGold();
                        count = (int)(mIncomePerValue * max);
                        if (count > max - cur)
                        {
                            count = 0;
                        }
                    }
                    break;
            }
            mIncomeCount = count;
            // Only a diamond outgo is repriced, by converting the income count to gems; any other
            // outgo keeps its earlier count.
            switch (mOutgoResource)
            {
                case Resource.RESOURCE_Diamond:
                    {
                        mOutgoCount = EFUtility.ConvertResourceToGem(count);
                    }
                    break;
            }
        }
        #endregion
    }

    /// <summary>
    /// 永久有效，但是基于玩家的资源来计算出售价格
    /// 仅通过宝石购买金币与圣水的物品
    /// </summary>
    public class ItemTreasureFill : ItemTreasure
    {
        /// <summary>
        /// InitShopItemDatabase builds this class for fractions of 1 or more; it always buys
        /// exactly the free space.
        /// </summary>
        public ItemTreasureFill(EFObjectID id, Resource outgoRes, Resource incomeRes, string icon)
            : base(id, outgoRes, int.MaxValue, incomeRes, int.MinValue, icon, 0.0f, 0.0f)
        { }

        #region override
        public override ShopItemCard CreateCard(ShopItemCard card)
        {
            UpdateResCount();
            return base.CreateCard(card);
        }
        #endregion

        #region private
        /// <summary>
        /// Income is max minus current for food or gold; for example, a max of 10000 and a current
        /// of 8000 give 2000. Other resources give 0, and a diamond outgo is then priced by
        /// converting that count to gems.
        /// </summary>
        private void UpdateResCount()
        {
            var playerData = XCPlayerManager.instance.Player;
            int count = 0;
            switch (mIncomeResource)
            {
                case Resource.RESOURCE_Food:
                    {
                        count = playerData.GetFoodMax() - playerData.GetFood();
                    }
                    break;

                case Resource.RESOURCE_Gold:
                    {
                        count = playerData.GetGoldMax() - playerData.GetGold();
                    }
                    break;
            }
            mIncomeCount = count;
            switch (mOutgoResource)
            {
                case Resource.RESOURCE_Diamond:
                    {
                        mOutgoCount = EFUtility.ConvertResourceToGem(count);
                    }
                    break;
            }
        }
        #endregion
    }

    /// <summary>
    /// 会CD的限购物品
    /// 暂时仅通过宝石购买资源
    /// </summary>
    public class ItemTreasureCooldown : ItemTreasure
    {
        /// <summary>
        /// Seconds taken from a positive m_CD entry; this class only stores the value and exposes
        /// it through Cooldown.
        /// </summary>
        private int mCoolDown;
        public ItemTreasureCooldown(EFObjectID id, string outgoCount, Resource incomeRes, int incomeCount, int cooldownSec, string icon, float orgSale, float nowSale)
            : base(id, outgoCount, incomeRes, incomeCount, icon, orgSale, nowSale)
        {
            mCoolDown = cooldownSec;
        }

        public int Cooldown
        {
            get { return mCoolDown; }
        }
    }

    /// <summary>
    /// 一次性购买
    /// 可以通过RMB购买（例如Starter->500Gem）
    /// </summary>
    public class ItemTreasureOnce : ItemTreasure
    {
        /// <summary>
        /// Built for treasure entries with a negative m_CD, and adds no behaviour to ItemTreasure.
        /// </summary>
        public ItemTreasureOnce(EFObjectID id, string outgoCount, Resource incomeRes, int incomeCount, string icon, float orgSale, float nowSale)
            : base(id, outgoCount, incomeRes, incomeCount, icon, orgSale, nowSale)
        { }
    }
    #endregion //ItemTreasure

    /// <summary>
    /// Item_商店礼物类
    /// </summary>
    public class ItemShopGift : ItemBase
    {
        /// <summary>
        /// Gem prompt callback for gifts; the purchase is sent as an EvtBuyItem that carries the
        /// gift id.
        /// </summary>
        [CustomAttributes.PayByServerInterface]
        private class CConfirmUseDiamond : GemPromptBox.IConfirmUseDiamond
        {
            private int mOutgoCount;
            /// <summary>
            /// The constructor always overwrites this initial value.
            /// </summary>
            private EFObjectID mId = EFObjectID.PRAY_Begin;

            public CConfirmUseDiamond(EFObjectID giftId, int cost)
            {
                mId = giftId;
                mOutgoCount = cost;
            }

            #region IEnhance
            public void Confirm()
            {
                // With no camera or no shrine in the active scene, a tip is shown and Confirm
                // returns before the gem check and before any message is sent.
                if (null == EFCamera.instance || null == EFCamera.instance.activeSceneManager.shrine)
                {
                    EFGlobal.instance.popupTips.PushTip(COCLocalization.L.ITEM_NoHeroHint);
                    return;
                }
                EvtBuyItem evt = null;

                // Order used: gem check, then the processing mask, then the buy event with the id
                // as an int, pushed through WorseAgent.
                EFGameManager.instance.UseGemCheck();
                ProcessingMask.Show(null);
                evt = new EvtBuyItem((int)mId);
                WorseAgent.PushMessage(evt);

                // The label is "I" followed by the id and the cost with nothing between them; an
                // id whose string is X with a cost of 30 gives "IX30".
                FlurryManager.LogEvent(FlurryManager.EventType.DiamondConsume, "I" + mId.ToString() + payDiamondCount.ToString(), EFCamera.instance.buildSceneManager.townCenter.level.ToString());
            }

            public int payDiamondCount
            {
                get { return mOutgoCount; }
            }
            #endregion
        }

        private int mDiamondCost;
        public string mIcon;

        public ItemShopGift(EFObjectID id, int cost, string icon)
        {
            mId = id;
            mDiamondCost = cost;
            mIcon = icon;
        }

        public int DiamondCost
        {
            get { return mDiamondCost; }
        }

        public override ShopItemCard CreateCard(ShopItemCard card)
        {
            card.Init(this, true);
            return card;
        }

        public override bool OnPurchase(int dzType, int dzCount)
        {
            // dzType picks the price. A value of 1 uses dzCount as a fixed price, 2 treats dzCount
            // as a percent of mDiamondCost rounded up, and any other value keeps mDiamondCost. For
            // example, a cost of 45 with dzType 2 and dzCount 50 gives CeilToInt(22.5) = 23.
            int cost = mDiamondCost;
            if (dzType == 1)
            {
                cost = dzCount;
            }
            else if (dzType == 2)
            {
                // Dividing by 100.0f keeps the fraction, so CeilToInt can round it up.
                cost = Mathf.CeilToInt((cost * dzCount) / 100.0f);
            }

            // When the gems are short nothing is shown, and true is returned either way.
            if (EFCamera.instance.buildSceneManager.HasEnoughResource(Resource.RESOURCE_Diamond, -cost))
            {
                BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(new CConfirmUseDiamond(mId, cost));
            }
            return true;
        }
    }

    /// <summary>
    /// Item_盾牌类
    /// </summary>
    public class ItemShield : ItemBase
    {
        /// <summary>
        /// Carries the shield id, cost and duration, fixed when the buy is clicked, into the gem
        /// prompt.
        /// </summary>
        [CustomAttributes.PayByServerInterface]
        private class CConfirmUseDiamond : GemPromptBox.IConfirmUseDiamond
        {
            private EFObjectID mId;
            private int mOutgoCount;
            private int mRemainTime;

            public CConfirmUseDiamond(EFObjectID shieldId, int cost, int remain)
            {
                mId = shieldId;
                mRemainTime = remain;
                mOutgoCount = cost;
            }

            #region IEnhance
            /// <summary>
            /// Applies the shield on the client first: it stamps the item's last buy time, marks it
            /// dirty, stores it, sets the shield for mRemainTime and closes the shop. After that it
            /// runs the gem check and shows the mask.
            /// </summary>
            public void Confirm()
            {
                EFItem itemData = XCPlayerManager.instance.GetItemData(mId);
                // Convert.ToInt32 throws if the timestamp falls outside the int range.
                itemData.lastBuyTime = Convert.ToInt32(EFGlobal.ServerTimeStamp);
                itemData.isDirty = true;
                XCPlayerManager.instance.SetItemData(itemData);
                EFGlobal.instance.SetPlayerShield(mRemainTime);
                ShopUI.instance.OnCloseClick();

                EFGameManager.instance.UseGemCheck();
                ProcessingMask.Show(null);

                FlurryManager.LogEvent(FlurryManager.EventType.DiamondConsume, "I" + mId.ToString() + payDiamondCount.ToString(), EFCamera.instance.buildSceneManager.townCenter.level.ToString());
            }

            public int payDiamondCount
            {
                get { return mOutgoCount; }
            }
            #endregion
        }

        private int mDiamondCost;   //花费的宝石
        /// <summary>
        /// Measured in seconds, taken from the remainSec constructor argument.
        /// </summary>
        private int mRemainTime;    //剩余保护时间
        public string mIcon;

        public ItemShield(EFObjectID id, int cost, int remainSec, string icon)
        {
            mDiamondCost = cost;
            mRemainTime = remainSec;
            mId = id;
            mIcon = icon;
        }

        #region override
        public override ShopItemCard CreateCard(ShopItemCard card)
        {
            card.Init(this, true);
            return card;
        }

        /// <summary>
        /// Returns false whether or not the gems are enough; when they are short nothing is shown.
        /// </summary>
        public override bool OnPurchase(int dzType, int dzCount)
        {
            if (EFCamera.instance.buildSceneManager.HasEnoughResource(Resource.RESOURCE_Diamond, -mDiamondCost))
            {
                BrareVioManager.instance.gemPrompUI.ConfirmUseDiamond(new CConfirmUseDiamond(mId, mDiamondCost, mRemainTime));
            }
            return false;
        }
        #endregion

        public int DiamondCost
        {
            get { return mDiamondCost; }
        }

        public int RemainTime
        {
            get { return mRemainTime; }
        }

    }

    /// <summary>
    /// Item_兑换物品类
    /// </summary>
    public class ItemExchange : ItemBase
    {
        /// <summary>
        /// Callback that OnPurchase hands to ConfirmUseRed, even though it implements the diamond
        /// prompt interface.
        /// </summary>
        [CustomAttributes.PayByServerInterface]
        private class CConfirmUseRed : GemPromptBox.IConfirmUseDiamond
        {
            private EFObjectID mId;
            private int mOutgoCount;

            public CConfirmUseRed(EFObjectID shopId, int cost)
            {
                mId = shopId;
                mOutgoCount = cost;
            }

            #region IEnhance
            public void Confirm()
            {
                // Closes the shop first, then runs the gem check, shows the mask and pushes
                // EvtBuyItem with the shop id it was given.
                ShopUI.instance.OnCloseClick();
                EvtBuyItem evt = null;

                EFGameManager.instance.UseGemCheck();
                ProcessingMask.Show(null);
                evt = new EvtBuyItem((int)mId);
                WorseAgent.PushMessage(evt);
            }

            public int payDiamondCount
            {
                get { return mOutgoCount; }
            }
            #endregion
        }

        private int mDiamondCost;   //花费的红宝石
        public string mIcon;
        /// <summary>
        /// The predefined Exchange entry that the constructor finds by id.
        /// </summary>
        public ShopItemPredefinedData.Exchange mExchange;

        public ItemExchange(EFObjectID id, int cost)
        {
            // Takes the first Exchange entry with this id, then the icon of the first gift whose
            // id equals that entry's id; if no gift matches, mIcon stays null.
            foreach (var n in ShopItemDatabase.Data.m_Exchange)
            {
                if (n.m_Id == id)
                {
                    mExchange = n;
                    break;
                }
            }
            mDiamondCost = cost;
            mId = id;
            foreach (ShopItemPredefinedData.ItemGift n in ShopItemDatabase.Data.m_Gifts)
            {
                if (n.m_Id == mExchange.m_Id)
                {
                    mIcon = n.m_Icon;
                    break;
                }
            }
        }

        #region override
        public override ShopItemCard CreateCard(ShopItemCard card)
        {
            card.Init(this, true);
            return card;
        }

        public override bool OnPurchase(int dzType, int dzCount)
        {
            // Uses the same dzType pricing as ItemShopGift, but checks RESOUECE_Red. A shortfall
            // shows a tip, and false is returned in every case.
            int cost = mDiamondCost;
            if (dzType == 1)
            {
                cost = dzCount;
            }
            else if (dzType == 2)
            {
                cost = Mathf.CeilToInt((cost * dzCount) / 100.0f);
            }

            if (EFCamera.instance.buildSceneManager.HasEnoughResource(Resource.RESOUECE_Red, -cost))
            {
                // The request carries mShopId from the exchange entry rather than mId.
                BrareVioManager.instance.gemPrompUI.ConfirmUseRed(new CConfirmUseRed(mExchange.mShopId, cost));
            }
            else
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.WM_RedNotEnough);
            }

            return false;
        }
        #endregion

        public int DiamondCost
        {
            get { return mDiamondCost; }
        }
    }

    /// <summary>
    /// Item_勋章兑换物品类
    /// </summary>
    public class ItemExchangeMedal : ItemBase
    {
        /// <summary>
        /// Medal prompt callback; its Confirm follows the same steps as the red exchange callback.
        /// </summary>
        [CustomAttributes.PayByServerInterface]
        private class CConfirmUseMedal : GemPromptBox.IConfirmUseDiamond
        {
            private EFObjectID mId;
            private int mOutgoCount;

            public CConfirmUseMedal(EFObjectID shopId, int cost)
            {
                mId = shopId;
                mOutgoCount = cost;
            }

            #region IEnhance
            public void Confirm()
            {
                ShopUI.instance.OnCloseClick();
                EvtBuyItem evt = null;

                EFGameManager.instance.UseGemCheck();
                ProcessingMask.Show(null);
                evt = new EvtBuyItem((int)mId);
                WorseAgent.PushMessage(evt);
            }

            public int payDiamondCount
            {
                get { return mOutgoCount; }
            }
            #endregion
        }

        private int mDiamondCost;   //花费的奖牌
        public string mIcon;
        public ShopItemPredefinedData.ExchangeMedal mExchangeMedal;

        public ItemExchangeMedal(EFObjectID id, int cost)
        {
            // Looks up the ExchangeMedal entry and the gift icon the same way ItemExchange does,
            // so mIcon stays null when no gift matches.
            foreach (var n in ShopItemDatabase.Data.m_ExchangeMedal)
            {
                if (n.m_Id == id)
                {
                    mExchangeMedal = n;
                    break;
                }
            }
            mDiamondCost = cost;
            mId = id;
            foreach (ShopItemPredefinedData.ItemGift n in ShopItemDatabase.Data.m_Gifts)
            {
                if (n.m_Id == mExchangeMedal.m_Id)
                {
                    mIcon = n.m_Icon;
                    break;
                }
            }
        }

        #region override
        public override ShopItemCard CreateCard(ShopItemCard card)
        {
            card.Init(this, true);
            return card;
        }

        public override bool OnPurchase(int dzType, int dzCount)
        {
            // Uses the same dzType pricing as the other exchanges, checked against RESOUECE_Medal;
            // a shortfall shows a tip and the result is always false.
            int cost = mDiamondCost;
            if (dzType == 1)
            {
                cost = dzCount;
            }
            else if (dzType == 2)
            {
                cost = Mathf.CeilToInt((cost * dzCount) / 100.0f);
            }

            if (EFCamera.instance.buildSceneManager.HasEnoughResource(Resource.RESOUECE_Medal, -cost))
            {
                // Passes mShopId from the medal entry, not mId.
                BrareVioManager.instance.gemPrompUI.ConfirmUseMedal(new CConfirmUseMedal(mExchangeMedal.mShopId, cost));
            }
            else
            {
                EFGlobal.instance.popupTips.PushTip(COCLocalization.L.WM_MedalNotEnough);
            }

            return false;
        }
        #endregion

        public int DiamondCost
        {
            get { return mDiamondCost; }
        }
    }
    #endregion

    #region Static Method
    /// <summary>
    /// 得到装饰与防御建筑的列表
    /// </summary>
    public static void InitShopItemDatabase()
    {
        // Reading Data loads the shop data if needed. The new dictionary replaces any earlier one,
        // so a second call rebuilds every list from the cached data.
        ShopItemPredefinedData data = Data;
        sDictData = new Dictionary<string, List<ItemBase>>();

        //防御建筑
        List<ItemBase> ListOfDefenses = new List<ItemBase>();
        // ID_None entries are skipped here and in every list that follows.
        foreach (EFObjectID n in data.m_Defenses)
        {
            if (n != EFObjectID.ID_None)
            {
                ListOfDefenses.Add(new ItemBuilding(n));
            }
        }
        sDictData.Add("Defenses", ListOfDefenses);


        //部队
        List<ItemBase> ListOfArmy = new List<ItemBase>();
        foreach (EFObjectID n in data.m_Army)
        {
            if (n != EFObjectID.ID_None)
            {
                ListOfArmy.Add(new ItemBuilding(n));
            }
        }
        sDictData.Add("Army", ListOfArmy);


        //资源建筑
        List<ItemBase> ListOfResources = new List<ItemBase>();
        foreach (EFObjectID n in data.m_Resources)
        {
            if (n != EFObjectID.ID_None)
            {
                ListOfResources.Add(new ItemBuilding(n));
            }
        }
        sDictData.Add("Resources", ListOfResources);


        //装饰建筑
        List<ItemBase> ListOfDecorations = new List<ItemBase>();
        foreach (EFObjectID n in data.m_Decorations)
        {
            if (n != EFObjectID.ID_None)
            {
                // Decorations are the only buildings created with the decoration flag set.
                ListOfDecorations.Add(ItemBuilding.NewDecoration(n));
            }
        }
        sDictData.Add("Decorations", ListOfDecorations);

        //宝石购买
        List<ItemBase> ListOfTreasure = new List<ItemBase>();
        foreach (ShopItemPredefinedData.Treasure n in data.m_Treasure)
        {
            // Hidden and ID_None entries stay out of the catalog, although GetTreasure can still
            // return them.
            if (n.m_Id == EFObjectID.ID_None || n.m_Hide)
            {
                continue;
            }

            ItemBase item;
            // m_CD picks the class: negative gives a one-time item, zero a plain treasure, and
            // positive a cooldown item holding m_CD seconds. All three take the string price from
            // m_Out.
            if (n.m_CD < 0)
            {
                item = new ItemTreasureOnce(n.m_Id, n.m_Out, n.m_Resource, n.m_In, n.m_Icon, n.m_Org, n.m_Now);
            }
            else if (n.m_CD == 0)
            {
                item = new ItemTreasure(n.m_Id, n.m_Out, n.m_Resource, n.m_In, n.m_Icon, n.m_Org, n.m_Now);
            }
            else
            {
                item = new ItemTreasureCooldown(n.m_Id, n.m_Out, n.m_Resource, n.m_In, n.m_CD, n.m_Icon, n.m_Org, n.m_Now);
            }

            ListOfTreasure.Add(item);
        }
        sDictData.Add("Treasure", ListOfTreasure);

        //建造者增益
        List<ItemBase> ListOfShield = new List<ItemBase>();
        foreach (ShopItemPredefinedData.Shield n in data.m_Shield)
        {
            if (n.m_Id != EFObjectID.ID_None)
            {
                // The shield price m_Out is cast to int for the item's cost.
                ListOfShield.Add(new ItemShield(n.m_Id, (int)n.m_Out, n.m_Remain, n.m_Icon));
            }
        }
        sDictData.Add("Shield", ListOfShield);

        //集市
        List<ItemBase> ListOfMarket = new List<ItemBase>();

        //集市 礼包
        foreach (ShopItemPredefinedData.ItemGift n in data.m_Gifts)
        {
            // Only open gifts are added, and they go in before the gem-for-resource items, so
            // gifts come first in Market.
            if (n.m_Id != EFObjectID.ID_None && n.isOpen)
            {
                ListOfMarket.Add(new ItemShopGift(n.m_Id, (int)n.price, n.m_Icon));
            }
        }
        //集市 宝石购买资源
        foreach (ShopItemPredefinedData.TreasurePer n in data.m_TreasurePer)
        {
            if (n.m_Id == EFObjectID.ID_None)
            {
                continue;
            }

            ItemBase item;
            // A fraction of 1 or more means fill to capacity. For example, 0.5 gives an
            // ItemTreasurePer, while 1.0 or 1.5 gives an ItemTreasureFill.
            if (n.m_Per >= 1.0f)
            {
                item = new ItemTreasureFill(n.m_Id, n.m_Out, n.m_In, n.m_Icon);
            }
            else
            {
                item = new ItemTreasurePer(n.m_Id, n.m_Out, n.m_In, n.m_Per, n.m_Icon);
            }
            ListOfMarket.Add(item);
        }

        sDictData.Add("Market", ListOfMarket);

        // 兑换
        List<ItemBase> ListOfExchange = new List<ItemBase>();
        foreach (ShopItemPredefinedData.Exchange n in data.m_Exchange)
        {
            if (n.m_Id != EFObjectID.ID_None && n.IsOpen)
            {
                // mCrystalNum cast to int becomes the cost, and the ItemExchange constructor looks
                // the entry up again by id.
                ListOfExchange.Add(new ItemExchange(n.m_Id, (int)n.mCrystalNum));
            }
        }
        sDictData.Add("Exchange", ListOfExchange);

        // 勋章兑换
        List<ItemBase> ListOfExchangeMedal = new List<ItemBase>();
        foreach (ShopItemPredefinedData.ExchangeMedal n in data.m_ExchangeMedal)
        {
            if (n.m_Id != EFObjectID.ID_None && n.IsOpen)
            {
                // Same filter and cost rule as the exchange list, for the medal entries.
                ListOfExchangeMedal.Add(new ItemExchangeMedal(n.m_Id, (int)n.mCrystalNum));
            }
        }
        sDictData.Add("ExchangeMedal", ListOfExchangeMedal);
    }

    /// <summary>
    /// 按页面堆验证物品
    /// </summary>
    /// <param name="catalog">什么类型的物品</param>
    public static List<ItemBase> GetItemIdsByCatalog(string catalog)
    {
        List<ItemBase> Items;
        // A known catalog returns the stored list itself, so changes made by the caller alter the
        // catalog. An unknown catalog gets a new empty list on each call.
        if (sDictData.TryGetValue(catalog, out Items))
        {
            return Items;
        }
        return new List<ItemBase>();
    }

    /// <summary>
    /// Public and static; RefreshItemCardObjects overwrites it from the active scene at the start
    /// of each call.
    /// </summary>
    public static Dictionary<EFObjectID, int> sCachedBuildingOverview;  //缓存最新的场景建筑物覆盖状态

    /// <summary>
    /// 刷新购买物品的对象
    /// 1. 当场景中没有该对象时添加上
    ///     1.1. 如果该对象在Controller里面可用，则使用它
    ///     1.2. 如果该对象在Controller里面不可用，则用预制体添加上
    /// 2. 当场景中有该对象时时更新内容
    /// 3. UI中不包含的对象删除掉
    /// </summary>
    /// <param name="catalog">显示的种类</param>
    public static DeferredCardsCreator.IProcess RefreshItemCardObjects(
        List<ShopItemCard> cards,
        UIGrid grid,
        string catalog,
        ShopItemCard prefab,
        ShopItemCard prefabGift,
        UIDraggablePanel dgPanel
        )
    {
        // Refreshed before any card in this call is filled.
        sCachedBuildingOverview = EFCamera.instance.activeSceneManager.GetBuildingOverview();

        List<ItemBase> currentItem = GetItemIdsByCatalog(catalog);
        int count = currentItem.Count;
        int cardsLength = cards.Count;
        int index;
        DeferredCardsCreator.IProcess process = null;
        Transform parent = grid.transform;
        ShopItemCard prefabTemp = null;

        // Only the first six items are filled here. At the seventh, the rest is handed to
        // DeferredCardsCreator and the loop stops with index at 6. With 10 items, 6 are filled and
        // a process is returned; with 4 items, all are filled and the process stays null.
        for (index = 0; index != count; ++index)
        {
            //挑选卡片模板
            prefabTemp = prefab;
            ItemBase data = currentItem[index];
            // Treasure items with an empire gift config use prefabGift. The choice affects only
            // newly created cards, and the deferred creator receives the template chosen for the
            // seventh item.
            if (prefabGift != null && data is ItemTreasure)
            {
                EmpireGiftConfigData giftData = EFUtility.GetEmpireGiftConfigData(data.Id);
                if (giftData != null)
                {
                    prefabTemp = prefabGift;
                }
            }

            if (index < 6)
            {
                // Existing cards are reactivated and refilled, and missing ones are created and
                // appended, so cards stay in item order.
                if (index < cardsLength)
                {
                    ShopItemCard card = cards[index];
                    card.gameObject.SetActive(true);
                    data.CreateCard(card);
                }
                else
                {
                    ShopItemCard card = data.CreateCard(prefabTemp, parent, dgPanel);
                    cards.Add(card);
                }

            }
            else
            {
                process = DeferredCardsCreator.sInstance.SetShopCards(cards, grid, parent, currentItem, prefabTemp, dgPanel);
                break;
            }
        }
        // Hides every card from index onward. With 3 items and 8 cards, cards 3 to 7 are hidden;
        // after a deferral, every existing card from the seventh on is hidden here too.
        for (int i = index; i < cardsLength; ++i)
        {
            cards[i].gameObject.SetActive(false);
        }

        // Resets the panel and repositions the grid after cards are shown or hidden; the returned
        // process is null unless there were more than six items.
        dgPanel.ResetPosition();
        grid.Reposition();
        return process;
    }

    #endregion
};
