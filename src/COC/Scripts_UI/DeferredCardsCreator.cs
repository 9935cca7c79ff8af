/*
 * Builds long card lists a few cards per frame instead of all at once, for the shop, guild and
 * player rankings, guild members, inbox mail, battle logs and achievements. Each public Set method
 * wraps its arguments in a process object, stops any running process of the same class, queues the
 * new one and enables the component. LateUpdate then calls Do on every queued process once per
 * frame until each reports it is finished. Once all have finished, it clears the queue and
 * disables itself. Each process skips one frame, then adds one page of cards per frame and lays
 * out the grid after each batch.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 구매목록, 성, 우편함 카드들을 만드는 곳
/// Creates cards for shop, castle, mail.
/// </summary>
public class DeferredCardsCreator : MonoBehaviour
{
    /// <summary>
    /// Cards per batch for each list. Each value is also the index where the batch starting at
    /// mStartIndex == -1 begins, so items below it are never touched by these processes.
    /// </summary>
    public const int kPageCardCount_Shop = 6;
    public const int kPageCardCount_Empire = 6;
    public const int kPageCardCount_Inbox = 3;

    /// <summary>
    /// Set by the first Awake and cleared in OnDestroy, so callers reach the active creator through
    /// this field.
    /// </summary>
    public static DeferredCardsCreator sInstance = null;

    /// <summary>
    /// One incremental card-building job, driven by LateUpdate each frame.
    /// </summary>
    public interface IProcess
    {
        /// <summary>
        /// Returns true when the job is finished or stopped, and false while more frames are
        /// needed.
        /// </summary>
        bool Do();
        /// <summary>
        /// Makes the next Do return true at once, so the job is dropped without creating more
        /// cards.
        /// </summary>
        void Stop();
    }

    /// <summary>
    /// Fills shop cards, reusing existing card objects before instantiating new ones from the
    /// prefab.
    /// </summary>
    class ProcessShop : IProcess
    {
        bool mStop;

        List<ShopItemCard> mCards;
        /// <summary>
        /// Captured once, so it marks how many cards already existed before this job. Cards
        /// appended later sit at higher indices and are never reached again by the reuse branch.
        /// </summary>
        int mCardsCount;
        UIGrid mGrid;
        Transform mTsfGrid;
        List<ShopItemDatabase.ItemBase> mItems;
        int mItemsCount;
        ShopItemCard mPrefab;
        UIDraggablePanel mDgPanel;

        /// <summary>
        /// -1 means Do has not run yet. Otherwise it holds the index of the next item to build.
        /// </summary>
        int mStartIndex;

        public ProcessShop(List<ShopItemCard> cards, UIGrid grid, Transform tsfGrid, List<ShopItemDatabase.ItemBase> items, ShopItemCard prefab, UIDraggablePanel dgPanel)
        {
            mStop = false;
            mCards = cards;
            mCardsCount = cards.Count;
            mGrid = grid;
            mTsfGrid = tsfGrid;
            mItems = items;
            mItemsCount = items.Count;
            mPrefab = prefab;
            mDgPanel = dgPanel;
            mStartIndex = -1;
        }

        public bool Do()
        {
            if (mStop)
                return true;
            // The first call only moves the start to the end of the first page and returns false,
            // so card creation begins on the following frame.
            if (mStartIndex == -1)
            {
                mStartIndex = kPageCardCount_Shop;
                return false;
            }

            int count = 0;

            int i = mStartIndex;
            // Ends when every item is handled or, through the break below, when one page is full.
            for (; i != mItemsCount; ++i)
            {
                ShopItemDatabase.ItemBase item = mItems[i];

                if (count < kPageCardCount_Shop)
                {
                    // An index still covered by the original card list gets that card reactivated
                    // and refilled. A higher index instantiates a new card and appends it to the
                    // list.
                    if (i < mCardsCount)
                    {
                        ShopItemCard card = mCards[i];
                        card.gameObject.SetActive(true);
                        item.CreateCard(card);
                    }
                    else
                    {
                        ShopItemCard card = item.CreateCard(mPrefab, mTsfGrid, mDgPanel);
                        mCards.Add(card);
                    }

                    ++count;
                }
                else
                {
                    // Remembers where the next frame's batch resumes. This is the index of the
                    // first item not built in this batch.
                    mStartIndex = i;
                    break;
                }
            }

            // Runs after every batch, so the cards just added are laid out in the grid right away.
            mDgPanel.ResetPosition();
            mGrid.Reposition();

            // With 20 items the first call returns false, then batches build 6–11 (paused at 12),
            // 12–17 (paused at 18), and 18–19, which reaches 20 and returns true. With exactly 12
            // items, the batch for 6–11 runs off the end without breaking and returns true.
            return i == mItemsCount;
        }
        public void Stop()
        {
            mStop = true;
        }
    }

    /// <summary>
    /// Builds guild ranking cards from the prefab. Both the top-empire list and the active list use
    /// this class.
    /// </summary>
    class ProcessTopEmpire : IProcess
    {
        bool mStop;

        EmpireAndRankUI mOwner;
        List<GuildRankData> mItems;
        int mItemsCount;
        UIGrid mGrid;
        Transform mTsfGrid;
        EmpireTopCardUI mPrefab;
        UIDraggablePanel mDgPanel;
        List<EmpireDetailCardUI> mContainer;

        int mStartIndex;
        /// <summary>
        /// Passed to each card's Init. SetTopEmpireCards sets it true and SetTopActieveCards sets
        /// it false.
        /// </summary>
        bool mIsTopEmpire;

        public ProcessTopEmpire(EmpireAndRankUI owner, List<GuildRankData> ld, UIGrid grid, Transform tsfGrid, EmpireTopCardUI prefab, UIDraggablePanel dgPanel, List<EmpireDetailCardUI> container, bool isTopEmpire)
        {
            mStop = false;
            mOwner = owner;
            mItems = ld;
            mItemsCount = ld.Count;
            mGrid = grid;
            mTsfGrid = tsfGrid;
            mPrefab = prefab;
            mDgPanel = dgPanel;
            mContainer = container;

            mStartIndex = -1;
            mIsTopEmpire = isTopEmpire;
        }

        public bool Do()
        {
            if (mStop)
                return true;
            if (mStartIndex == -1)
            {
                mStartIndex = kPageCardCount_Empire;
                return false;
            }

            int count = 0;

            int i = mStartIndex;
            for (; i != mItemsCount; ++i)
            {
                GuildRankData ed = mItems[i];
                if (count < kPageCardCount_Empire)
                {
                    EmpireTopCardUI card = mPrefab.CreateInstance<EmpireTopCardUI>(mTsfGrid);
                    card.Init(mOwner, ed, i, mIsTopEmpire);
                    mContainer.Add(card);

                    ++count;
                }
                else {
                    mStartIndex = i;
                    break;
                }
            }

            mDgPanel.ResetPosition();
            mGrid.Reposition();

            return i == mItemsCount;
        }
        public void Stop()
        {
            mStop = true;
        }
    }

    /// <summary>
    /// Builds player ranking cards, starting at an index chosen by the caller instead of at the
    /// page size.
    /// </summary>
    class ProcessTopPlayer : IProcess
    {
        bool mStop;

        EmpireAndRankUI mOwner;
        List<PlayerRankData> mItems;
        int mItemsCount;
        UIGrid mGrid;
        Transform mTsfGrid;
        PlayerTopCardUI mPrefab;
        UIDraggablePanel mDgPanel;
        List<EmpireDetailCardUI> mContainer;

        int mStartIndex;

        public ProcessTopPlayer(EmpireAndRankUI owner, List<PlayerRankData> ld, UIGrid grid, Transform tsfGrid, PlayerTopCardUI prefab, UIDraggablePanel dgPanel, List<EmpireDetailCardUI> container, int startIndex)
        {
            mStop = false;
            mOwner = owner;
            mItems = ld;
            mItemsCount = ld.Count;
            mGrid = grid;
            mTsfGrid = tsfGrid;
            mPrefab = prefab;
            mDgPanel = dgPanel;
            mContainer = container;

            // Stored negated to mark that Do has not run yet. For example, startIndex 6 becomes
            // -6, and the first Do flips it back to 6 and returns false. A startIndex of 0 stays
            // 0, so cards are built from index 0 on the very first call, with no skipped frame.
            mStartIndex = -startIndex;
        }

        public bool Do()
        {
            if (mStop)
                return true;
            if (mStartIndex < 0)
            {
                mStartIndex = -mStartIndex;
                return false;
            }

            int count = 0;

            int i = mStartIndex;
            for (; i != mItemsCount; ++i)
            {
                PlayerRankData rd = mItems[i];
                if (count < kPageCardCount_Empire)
                {
                    PlayerTopCardUI card = mPrefab.CreateInstance<PlayerTopCardUI>(mTsfGrid);
                    card.Init(mOwner, rd, i);
                    mContainer.Add(card);

                    ++count;
                }
                else
                {
                    mStartIndex = i;
                    break;
                }
            }

            mDgPanel.ResetPosition();
            mGrid.Reposition();

            return i == mItemsCount;
        }
        public void Stop()
        {
            mStop = true;
        }
    }

    /// <summary>
    /// Builds challenge ranking cards and uses the same negated start-index scheme as
    /// ProcessTopPlayer.
    /// </summary>
    class ProcessTopChallenge : IProcess
    {
        bool mStop;

        EmpireAndRankUI mOwner;
        List<ChallengeRankData> mItems;
        int mItemsCount;
        UIGrid mGrid;
        Transform mTsfGrid;
        EmpireChallengeCard mPrefab;
        UIDraggablePanel mDgPanel;
        List<EmpireDetailCardUI> mContainer;

        int mStartIndex;

        public ProcessTopChallenge(EmpireAndRankUI owner, List<ChallengeRankData> ld, UIGrid grid, Transform tsfGrid, EmpireChallengeCard prefab, UIDraggablePanel dgPanel, List<EmpireDetailCardUI> container, int startIndex)
        {
            mStop = false;
            mOwner = owner;
            mItems = ld;
            mItemsCount = ld.Count;
            mGrid = grid;
            mTsfGrid = tsfGrid;
            mPrefab = prefab;
            mDgPanel = dgPanel;
            mContainer = container;

            mStartIndex = -startIndex;
        }

        public bool Do()
        {
            if (mStop)
                return true;
            if (mStartIndex < 0)
            {
                mStartIndex = -mStartIndex;
                return false;
            }

            int count = 0;

            int i = mStartIndex;
            for (; i != mItemsCount; ++i)
            {
                ChallengeRankData rd = mItems[i];
                if (count < kPageCardCount_Empire)
                {
                    EmpireChallengeCard card = mPrefab.CreateInstance<EmpireChallengeCard>(mTsfGrid);
                    card.Init(mOwner, rd, i);
                    mContainer.Add(card);

                    ++count;
                }
                else
                {
                    mStartIndex = i;
                    break;
                }
            }

            mDgPanel.ResetPosition();
            mGrid.Reposition();

            return i == mItemsCount;
        }
        public void Stop()
        {
            mStop = true;
        }
    }

    /// <summary>
    /// Builds guild member cards while threading a shared remaining-knight counter through every
    /// card.
    /// </summary>
    class ProcessEmpireDetail : IProcess
    {
        bool mStop;

        EmpireAndRankUI mOwner;
        List<GuildMemberDetailData> mItems;
        int mItemsCount;
        UIGrid mGrid;
        Transform mTsfGrid;
        EmpireMemberCardUI mPrefab;
        UIDraggablePanel mDgPanel;
        List<EmpireDetailCardUI> mContainer;
        /// <summary>
        /// Init receives this counter by ref. Whatever one card changes is therefore seen by the
        /// next card, including cards built on later frames.
        /// </summary>
        int mRemainKnightCount;

        int mStartIndex;

        public ProcessEmpireDetail(EmpireAndRankUI owner, List<GuildMemberDetailData> ld, UIGrid grid, Transform tsfGrid, EmpireMemberCardUI prefab, UIDraggablePanel dgPanel, List<EmpireDetailCardUI> container, int remainKnightCount)
        {
            mStop = false;
            mOwner = owner;
            mItems = ld;
            mItemsCount = ld.Count;
            mGrid = grid;
            mTsfGrid = tsfGrid;
            mPrefab = prefab;
            mDgPanel = dgPanel;
            mContainer = container;
            mRemainKnightCount = remainKnightCount;

            mStartIndex = -1;
        }

        public bool Do()
        {
            if (mStop)
                return true;
            if (mStartIndex == -1)
            {
                mStartIndex = kPageCardCount_Empire;
                return false;
            }

            int count = 0;

            int i = mStartIndex;
            for (; i != mItemsCount; ++i)
            {
                GuildMemberDetailData ed = mItems[i];
                if (count < kPageCardCount_Empire)
                {
                    EmpireMemberCardUI card = mPrefab.CreateInstance<EmpireMemberCardUI>(mTsfGrid);
                    card.Init(mOwner, ed, i, ref mRemainKnightCount);
                    mContainer.Add(card);

                    ++count;
                }
                else {
                    mStartIndex = i;
                    break;
                }
            }

            mDgPanel.ResetPosition();
            mGrid.Reposition();

            return i == mItemsCount;
        }
        public void Stop()
        {
            mStop = true;
        }
    }

    /// <summary>
    /// Builds inbox mail cards, choosing the invite or system-gift prefab by the mail's runtime
    /// type.
    /// </summary>
    class ProcessInbox : IProcess
    {
        bool mStop;

        EmpireAndRankUI mOwner;
        List<EFMailData> mItems;
        int mItemsCount;
        UIGrid mGrid;
        Transform mTsfGrid;
        InboxInviteCardUI mInvitePrefab;
        InboxSysGiftCardUI mSysGiftPrefab;
        UIDraggablePanel mDgPanel;
        List<InboxCardUI> mContainer;

        int mStartIndex;

        public ProcessInbox(EmpireAndRankUI owner, List<EFMailData> ld, UIGrid grid, Transform tsfGrid,
            InboxInviteCardUI inviteCard, InboxSysGiftCardUI sysGiftCard, UIDraggablePanel dgPanel, List<InboxCardUI> container)
        {
            mStop = false;
            mOwner = owner;
			mItems = ld;
			// Caps the job at the first 10 mails, so later entries are never turned into cards.
			mItemsCount = Mathf.Min(ld.Count, 10);
			mGrid = grid;
            mTsfGrid = tsfGrid;
            mInvitePrefab = inviteCard;
            mSysGiftPrefab = sysGiftCard;
            mDgPanel = dgPanel;
            mContainer = container;

            mStartIndex = -1;
        }
        public bool Do()
        {
            if (mStop)
                return true;
            if (mStartIndex == -1)
            {
                mStartIndex = kPageCardCount_Inbox;
                return false;
            }

            int count = 0;

            int i = mStartIndex;
            // Pads indices to two digits, so index 7 becomes "card 07" and sorts by name before
            // "card 10".
            string format = "D2";
            for (; i != mItemsCount; ++i)
            {
                EFMailData mail = mItems[i];

                // The count goes up even for mail that is neither an invite nor a system gift, so
                // such mail uses a page slot without producing a card.
                if (count < kPageCardCount_Inbox)
                {
                    if (mail is EFMailData.Invite)
                    {
                        InboxInviteCardUI card = mInvitePrefab.CreateInstance<InboxInviteCardUI>(mTsfGrid);
                        card.Init(mOwner, mail as EFMailData.Invite);
                        card.name = "card " + i.ToString(format);
                        mContainer.Add(card);
                    }
					else if (mail is EFMailData.SystemGift)
					{
						InboxSysGiftCardUI card = mSysGiftPrefab.CreateInstance<InboxSysGiftCardUI>(mTsfGrid);
						card.Init(mOwner, mail as EFMailData.SystemGift);
						card.name = "card " + i.ToString(format);
						mContainer.Add(card);
					}

                    ++count;
                }
                else
                {
                    mStartIndex = i;
                    break;
                }
            }

            mDgPanel.ResetPosition();

            // Sorting is turned on only for this layout, so Reposition orders the cards by their
            // padded names, and then turned back off.
            mGrid.sorted = true;
            mGrid.Reposition();
            mGrid.sorted = false;

            return i == mItemsCount;
        }
        public void Stop()
        {
            mStop = true;
        }
    }

    /// <summary>
    /// Builds battle log cards and abandons the job if the owner switches to another page.
    /// </summary>
    class ProcessBattleLog : IProcess
    {
        bool mStop;

        EmpireAndRankUI mOwner;
        List<ValvaTix.Replay.Record> mItems;
        int mItemsCount;
        UIGrid mGrid;
        Transform mTsfGrid;
        BattleLogCardUI mPrefab;
        UIDraggablePanel mDgPanel;
        List<InboxCardUI> mContainer;

        int mStartIndex;
        EmpireAndRankUI.Page mPage;

        public ProcessBattleLog(EmpireAndRankUI owner, List<ValvaTix.Replay.Record> ld, UIGrid grid, Transform tsfGrid, 
            BattleLogCardUI prefab, UIDraggablePanel dgPanel, List<InboxCardUI> container)
        {
            mStop = false;
            mOwner = owner;
            mItems = ld;
            mItemsCount = ld.Count;
            mGrid = grid;
            mTsfGrid = tsfGrid;
            mPrefab = prefab;
            mDgPanel = dgPanel;
            mContainer = container;

            mStartIndex = -1;

            // The page shown when the job was created. Do compares it with the current page on
            // every frame.
            mPage = owner.CurrentPage;
        }

        public bool Do()
        {
            if (mStop)
                return true;
            // If the user has left that page, the job ends here. The remaining cards are never
            // built.
            if (mPage != mOwner.CurrentPage)
                return true;

            if (mStartIndex == -1)
            {
                mStartIndex = kPageCardCount_Inbox;
                return false;
            }

            int count = 0;

            int i = mStartIndex;
            for (; i != mItemsCount; ++i)
            {
                ValvaTix.Replay.Record rc = mItems[i];

                if (count < kPageCardCount_Inbox)
                {
                    BattleLogCardUI card = mPrefab.CreateInstance<BattleLogCardUI>(mTsfGrid);
                    card.Init(mOwner, rc);
                    mContainer.Add(card);

                    ++count;
                }
                else {
                    mStartIndex = i;
                    break;
                }
            }

            mDgPanel.ResetPosition();
            mGrid.Reposition();

            return i == mItemsCount;
        }
        public void Stop()
        {
            mStop = true;
        }
    }

    /// <summary>
    /// Builds achievement cards from an array, using its Length as the end instead of a stored
    /// count.
    /// </summary>
    class ProcessAchievement : IProcess
    {
        bool mStop;

        EmpireAndRankUI mOwner;
        AchievementBasePreData[] mItems;
        UIGrid mGrid;
        Transform mTsfGrid;
        AchievementCardUI mPrefab;
        UIDraggablePanel mDgPanel;
        List<InboxCardUI> mContainer;

        int mStartIndex;

        public ProcessAchievement(EmpireAndRankUI owner, AchievementBasePreData[] ld, UIGrid grid, Transform tsfGrid,
            AchievementCardUI prefab, UIDraggablePanel dgPanel, List<InboxCardUI> container)
        {
            mStop = false;
            mOwner = owner;
            mItems = ld;
            mGrid = grid;
            mTsfGrid = tsfGrid;
            mPrefab = prefab;
            mDgPanel = dgPanel;
            mContainer = container;

            mStartIndex = -1;
        }

        public bool Do()
        {
            if (mStop)
                return true;
            if (mStartIndex == -1)
            {
                mStartIndex = kPageCardCount_Inbox;
                return false;
            }

            int count = 0;

            int i = mStartIndex;
            for (; i != mItems.Length; ++i)
            {
                AchievementBasePreData rc = mItems[i];

                if (count < kPageCardCount_Inbox)
                {
                    AchievementCardUI card = mPrefab.CreateInstance<AchievementCardUI>(mTsfGrid);
                    // The object name is the string Init returns with the unpadded index appended.
                    // The sorted Reposition below orders the cards by this name.
                    card.gameObject.name = card.Init(mOwner, rc) + i.ToString();
                    mContainer.Add(card);

                    ++count;
                }
                else
                {
                    mStartIndex = i;
                    break;
                }
            }

            mDgPanel.ResetPosition();

            mGrid.sorted = true;
            mGrid.Reposition();
            mGrid.sorted = false;

            return i == mItems.Length;
        }
        public void Stop()
        {
            mStop = true;
        }
    }


    /// <summary>
    /// Queued jobs. A finished job's slot is set to null rather than removed, and the list is
    /// cleared only once every slot is done.
    /// </summary>
    private List<IProcess> mProcesses;

    /// <summary>
    /// The first instance becomes the singleton and starts disabled, so LateUpdate does not run
    /// until a job is queued.
    /// </summary>
    void Awake()
    {
        if (sInstance == null)
        {
            sInstance = this;
            enabled = false;

            mProcesses = new List<IProcess>();
        }
        else
        {
            // A second creator removes only this component, not its GameObject.
            Destroy(this);
        }
    }

    /// <summary>
    /// Clears the static reference only when this object is the registered instance, so destroying
    /// a duplicate leaves the real one reachable.
    /// </summary>
    void OnDestroy()
    {
        if (sInstance == this)
            sInstance = null;
    }

    /// <summary>
    /// Stops every queued job of the same concrete class before adding the new one. The stopped
    /// jobs stay in the list, return true on their next Do, and are then dropped.
    /// </summary>
    void AddProcess(IProcess proc)
    {
        System.Type type = proc.GetType();
        foreach(IProcess proc2 in mProcesses)
        {
            // The check compares classes, so the top-empire and active lists cancel each other
            // because both use ProcessTopEmpire. An inbox job, by contrast, does not cancel a
            // battle log job.
            if(proc2.GetType() == type)
            {
                proc2.Stop();
            }
        }
        mProcesses.Add(proc);
        // Turns LateUpdate back on, since the component may have disabled itself after its last
        // job finished.
        enabled = true;
    }

    /// <summary>
    /// Each Set method returns the queued job so the caller can Stop it directly.
    /// </summary>
    public IProcess SetShopCards(List<ShopItemCard> cards, UIGrid grid, Transform tsfGrid, List<ShopItemDatabase.ItemBase> items, ShopItemCard prefab, UIDraggablePanel dgPanel)
    {
        IProcess proc = new ProcessShop(cards, grid, tsfGrid, items, prefab, dgPanel);
        AddProcess(proc);
        return proc;
    }
    public IProcess SetTopEmpireCards(EmpireAndRankUI owner, List<GuildRankData> ld, UIGrid grid, Transform tsfGrid, EmpireTopCardUI prefab, UIDraggablePanel dgPanel, List<EmpireDetailCardUI> container)
    {
        IProcess proc = new ProcessTopEmpire(owner, ld, grid, tsfGrid, prefab, dgPanel, container, true);
        AddProcess(proc);
        return proc;
    }
    /// <summary>
    /// Same as SetTopEmpireCards except that the cards receive false as their flag.
    /// </summary>
    public IProcess SetTopActieveCards(EmpireAndRankUI owner, List<GuildRankData> ld, UIGrid grid, Transform tsfGrid, EmpireTopCardUI prefab, UIDraggablePanel dgPanel, List<EmpireDetailCardUI> container)
    {
        IProcess proc = new ProcessTopEmpire(owner, ld, grid, tsfGrid, prefab, dgPanel, container, false);
        AddProcess(proc);
        return proc;
    }
    public IProcess SetTopPlayerCards(EmpireAndRankUI owner, List<PlayerRankData> ld, UIGrid grid, Transform tsfGrid, PlayerTopCardUI prefab, UIDraggablePanel dgPanel, List<EmpireDetailCardUI> container, int startIndex)
    {
        IProcess proc = new ProcessTopPlayer(owner, ld, grid, tsfGrid, prefab, dgPanel, container, startIndex);
        AddProcess(proc);
        return proc;
    }
    public IProcess SetTopChallengeCards(EmpireAndRankUI owner, List<ChallengeRankData> ld, UIGrid grid, Transform tsfGrid, EmpireChallengeCard prefab, UIDraggablePanel dgPanel, List<EmpireDetailCardUI> container, int startIndex)
    {
        IProcess proc = new ProcessTopChallenge(owner, ld, grid, tsfGrid, prefab, dgPanel, container, startIndex);
        AddProcess(proc);
        return proc;
    }
    public IProcess SetEmpireDetailCards(EmpireAndRankUI owner, List<GuildMemberDetailData> ld, UIGrid grid, Transform tsfGrid, EmpireMemberCardUI prefab, UIDraggablePanel dgPanel, List<EmpireDetailCardUI> container, int remainKnightCount)
    {
        IProcess proc = new ProcessEmpireDetail(owner, ld, grid, tsfGrid, prefab, dgPanel, container, remainKnightCount);
        AddProcess(proc);
        return proc;
    }
    public IProcess SetInboxCards(EmpireAndRankUI owner, List<EFMailData> ld, UIGrid grid, Transform tsfGrid,
        InboxInviteCardUI inviteCard, InboxSysGiftCardUI sysGiftCard, UIDraggablePanel dgPanel, List<InboxCardUI> container)
    {
        IProcess proc = new ProcessInbox(owner, ld, grid, tsfGrid, inviteCard, sysGiftCard, dgPanel, container);
        AddProcess(proc);
        return proc;
    }
    public IProcess SetBattleLogCards(EmpireAndRankUI owner, List<ValvaTix.Replay.Record> ld, UIGrid grid, Transform tsfGrid, BattleLogCardUI prefab, UIDraggablePanel dgPanel, List<InboxCardUI> container)
    {
        IProcess proc = new ProcessBattleLog(owner, ld, grid, tsfGrid, prefab, dgPanel, container);
        AddProcess(proc);
        return proc;
    }
    public IProcess SetAchievementCards(EmpireAndRankUI owner, AchievementBasePreData[] ld, UIGrid grid, Transform tsfGrid, AchievementCardUI prefab, UIDraggablePanel dgPanel, List<InboxCardUI> container)
    {
        IProcess proc = new ProcessAchievement(owner, ld, grid, tsfGrid, prefab, dgPanel, container);
        AddProcess(proc);
        return proc;
    }

    /// <summary>
    /// Advances every live job by one batch per frame and shuts the component down once none are
    /// left.
    /// </summary>
    void LateUpdate()
    {
        int oldCount = mProcesses.Count;
        int count = oldCount;
        for (int i = 0; i != oldCount; ++i)
        {
            IProcess proc = mProcesses[i];
            // A slot nulled on an earlier frame counts as finished without calling Do again.
            if (proc == null)
            {
                --count;
                continue;
            }
            if(proc.Do())
            {
                --count;
                // Nulling the slot instead of removing it keeps the indices of the remaining jobs
                // stable during the loop.
                mProcesses[i] = null;
                continue;
            }
        }
        // Two jobs where one finishes on frame 1 and the other on frame 2: frame 1 leaves count 1,
        // while frame 2 counts the null slot plus the finished job, reaching 0, so the list is
        // cleared and the component disabled.
        if(count == 0)
        {
            mProcesses.Clear();
            enabled = false;
        }
    }
}
