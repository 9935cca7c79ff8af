/*
 * Turns predefined task records into a linked graph of task objects, picks the active ones from
 * the server's finish string, sends game events to them and runs reward claims. The EvtGetTaskData
 * response builds the tasks through InitCache, which places each at index id-1 and links
 * predecessors and successors, then applies server progress and hands task 1 to RuntimeCache,
 * which activates tasks whose predecessors are all rewarded. The static _rc holds the active list,
 * rewardable count and update flag, and most statics read it unchecked, so that response must run
 * first. A claim passes RewardFlow's checks, the gem check and EvtRewardTask, then
 * RuntimeCache.RewardTask and RewardFlow.Complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using COCLocalization;
using ValvaTix;
using EZProtocol;
using UnityEngine;

    public abstract partial class RuntimeTask : IComparable<RuntimeTask>
    {
        #region Runtime

        /// <summary>
        /// Shared by every task; null until the EvtGetTaskData response creates it, and null again
        /// after Clear.
        /// </summary>
        static RuntimeCache _rc;

        /// <summary>
        /// Predecessors, one slot each; a slot is set to null once that predecessor is rewarded, so
        /// a task whose slots are all null (or whose array is null) is unlocked.
        /// </summary>
        RuntimeTask[] _previous;
        /// <summary>
        /// Successors filled by InitCache; RuntimeCache sets this to null once it has walked past
        /// the task.
        /// </summary>
        RuntimeTask[] _next;

        internal abstract PredefTasks.Type Type { get; }

        internal abstract PredefTasks.Priority Priority { get; }

        internal abstract string Desc { get; }

        protected RuntimeTask()
        {
        }

        /// <summary>
        /// After this, every static member that reads _rc, except CheckUpdateState, throws until a
        /// new task data response builds a cache.
        /// </summary>
        public static void Clear()
        {
            _rc = null;
        }

        internal static int ActiveTaskCount
        {
            get { return _rc._activeTasks.Count; }
        }

        /// <summary>
        /// Only appends, so a caller that wants just the active tasks passes an empty collection.
        /// </summary>
        internal static void GetActiveTasks(ICollection<RuntimeTask> c)
        {
            foreach (RuntimeTask rt in _rc._activeTasks)
                c.Add(rt);
        }

        internal static int RewardableCount
        {
            get { return _rc._rewardableCount; }
        }

        /// <summary>
        /// Walks the list in Id order, since RuntimeCache sorts it. The first visible Required task
        /// wins at once; otherwise the first visible Optional task seen is kept. Example: active
        /// tasks 3 (Optional, visible), 5 (Required, hidden), 7 (Required, visible) give 7; without
        /// task 7 they give 3; with no visible task the result is null.
        /// </summary>
        internal static RuntimeTask HeadTask
        {
            get
            {
                RuntimeTask optional = null;
                foreach (RuntimeTask rt in _rc._activeTasks)
                {
                    switch (rt.Priority)
                    {
                        case PredefTasks.Priority.Required:
                            if (rt.Visible)
                                return rt;
                            break;
                        case PredefTasks.Priority.Optional:
                            if (rt.Visible && optional == null)
                                optional = rt;
                            break;
                        case PredefTasks.Priority.Closed:
                            break;
                    }
                }
                return optional;
            }
        }

        /// <summary>
        /// Recounts the active tasks whose IsComplete is true and stores the result as the new
        /// rewardable count.
        /// </summary>
        internal static void RefreshRewardableCount()
        {
            // -1 marks a count that is being computed
            if (_rc._rewardableCount == -1)
                return;

            _rc._rewardableCount = -1;
            int count = 0;
            // Reading IsComplete can run IsRealComplete, which calls _SetComplete, which calls
            // this method again; the -1 set just above makes that inner call return at once, and
            // this outer loop then writes the final count.
            foreach (RuntimeTask rt in _rc._activeTasks)
            {
                if (rt.IsComplete)
                    count++;
            }
            _rc._rewardableCount = count;
        }

        protected virtual void OnUpgraded(EFObjectID id, int level)
        {
        }

        /// <summary>
        /// Like the other On...Complete methods below, this forwards the event to each active task;
        /// the base hooks are empty, so only subclasses that override a hook react.
        /// </summary>
        internal static void OnUpgradeComplete(EFObjectID id, int level)
        {
            foreach (RuntimeTask rt in _rc._activeTasks)
                rt.OnUpgraded(id, level);
        }

        protected virtual void OnSinglePlay(int idx, int dif)
        {
        }

        internal static void OnSingleComplete(int idx, int dif)
        {
            foreach (RuntimeTask rt in _rc._activeTasks)
                rt.OnSinglePlay(idx, dif);
        }

        protected virtual void OnMultiPlay(int star)
        {
        }

        internal static void OnMultiComplete(int star)
        {
            foreach (RuntimeTask rt in _rc._activeTasks)
                rt.OnMultiPlay(star);
        }

        protected virtual void OnResearched(EFObjectID id, int level)
        {
        }

        internal static void OnResearchComplete(EFObjectID id, int level)
        {
            foreach (RuntimeTask rt in _rc._activeTasks)
                rt.OnResearched(id, level);
        }

        protected virtual void OnTrained(EFObjectID id)
        {
        }

        internal static void OnTrainComplete(EFObjectID id)
        {
            foreach (RuntimeTask rt in _rc._activeTasks)
                rt.OnTrained(id);
        }

        protected virtual void OnItemUpgraded()
        {
        }

        internal static void OnItemUpgradeComplete()
        {
            foreach (RuntimeTask rt in _rc._activeTasks)
                rt.OnItemUpgraded();
        }

        protected virtual void OnMailRead(string id)
        {
        }

        internal static void OnReadMail(string id)
        {
            foreach (RuntimeTask rt in _rc._activeTasks)
                rt.OnMailRead(id);
        }

        protected virtual void OnHeroEquip()
        {
        }

        internal static void OnEquipHero()
        {
            foreach (RuntimeTask rt in _rc._activeTasks)
                rt.OnHeroEquip();
        }

        protected virtual void OnHeroEat()
        {
        }

        internal static void OnEatHero()
        {
            foreach (RuntimeTask rt in _rc._activeTasks)
                rt.OnHeroEat();
        }

        public virtual bool HasProgress
        {
            get { return false; }
        }

        /// <summary>
        /// The base setter does nothing, so the server progress that EvtGetTaskData writes is
        /// dropped by any type that does not override the setter.
        /// </summary>
        public virtual int Progress
        {
            get { return 0; }
            protected set { }
        }

        public virtual int MaxProgress
        {
            get { return 0; }
        }

        internal virtual int Id
        {
            get { return 0; }
        }

        /// <summary>
        /// IsComplete is what the cache and UI read; IsRealComplete is the check EvtRewardTask
        /// requires before it sends a claim. Both are false here.
        /// </summary>
        internal virtual bool IsComplete
        {
            get { return false; }
        }

        protected virtual bool IsRealComplete
        {
            get { return false; }
        }

        internal virtual EFObjectID ObjectId
        {
            get { return EFObjectID.ID_None; }
        }

        internal virtual bool Visible
        {
            get { return true; }
        }

        /// <summary>
        /// Both throw unless overridden; RewardFlow calls both during a claim, so any type that can
        /// be claimed must override them.
        /// </summary>
        internal virtual int GetReward(Resource resource)
        {
            throw new NotSupportedException();
        }

        internal virtual PredefTasks.ItemReward[] GetItems()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Called by RuntimeCache when the task enters the active list; nulling _previous marks
        /// every prerequisite as met.
        /// </summary>
        protected virtual void Active()
        {
            _previous = null;
        }

        /// <summary>
        /// Creating the event is the whole call: its constructor queues the request and shows the
        /// mask only when IsRealComplete holds, and otherwise queues nothing.
        /// </summary>
        internal void RequestReward(RewardFlow flow)
        {
            new EvtRewardTask(flow);
        }

        internal virtual IEnumerator Guide
        {
            get { return null; }
        }

        /// <summary>
        /// Orders tasks by Id; _activeTasks.Sort uses this, which gives HeadTask its
        /// lowest-id-first scan.
        /// </summary>
        public int CompareTo(RuntimeTask other)
        {
            return Id.CompareTo(other.Id);
        }

        internal virtual bool PaintTaskCard(TaskCardUI taskCardUI)
        {
            return false;
        }

        /// <summary>
        /// Reacts to the flag that _UpdateState sets by clicking the task popup; unlike the other
        /// statics it tolerates a null cache. ClearUpdateState resets the flag.
        /// </summary>
        internal static void CheckUpdateState()
        {
            if (_rc != null && _rc._st_u)
                BrareVioManager.instance.buildUI.taskPopup.OnClick();
        }

        static void _UpdateState()
        {
            _rc._st_u = true;
        }

        internal static void ClearUpdateState()
        {
            _rc._st_u = false;
        }

        #endregion

        #region Cache

        /// <summary>
        /// Builds every task object from PredefTasks and links the graph; only mRTs is kept
        /// afterwards.
        /// </summary>
        class InitCache
        {
            public RuntimeTask[] mRTs;
            List<RuntimeTask>[] _rtNexts;

            public InitCache(PredefTasks ptasks)
            {
                // Slot id-1 holds task id, so MaxId must cover every id, and each slot must end up
                // filled, because the last loop writes _next on every entry.
                mRTs = new RuntimeTask[ptasks.MaxId];
                _rtNexts = new List<RuntimeTask>[mRTs.Length];

                foreach (PredefTasks.Task_1 self in ptasks.Data1)
                    CreateRT0(self);
                foreach (PredefTasks.Task_2 self in ptasks.Data2)
                    CreateRT0(self);
                foreach (PredefTasks.Task_3 self in ptasks.Data3)
                    CreateRT0(self);
                foreach (PredefTasks.Task_C self in ptasks.DataC)
                    mRTs[self.m_Id - 1] = TaskExtend.CreateCustom(self);

                // Remind tasks are not stored in mRTs; they enter the graph only as successors of
                // their single predecessor.
                var rtremind = new List<RTRemind>();
                foreach (PredefTasks.Task_R self in ptasks.DataR)
                    rtremind.Add(new RTRemind(self));

                // initialize _rtNexts[]
                for (uint i = 0; i < mRTs.Length; i++)
                    _rtNexts[i] = new List<RuntimeTask>();

                // Links are set only after every object exists, so a task may name a predecessor
                // with a higher id.
                foreach (PredefTasks.Task_1 self in ptasks.Data1)
                    SetRelations(self);
                foreach (PredefTasks.Task_2 self in ptasks.Data2)
                    SetRelations(self);
                foreach (PredefTasks.Task_3 self in ptasks.Data3)
                    SetRelations(self);
                foreach (PredefTasks.Task_C self in ptasks.DataC)
                    SetRelations(self);

                // j walks rtremind in the same order DataR filled it, so each record lines up with
                // its own remind object.
                int j = 0;
                foreach (PredefTasks.Task_R self in ptasks.DataR)
                {
                    int pid = self.m_PreviousId - 1;
                    rtremind[j]._previous[0] = mRTs[pid];
                    _rtNexts[pid].Add(rtremind[j++]);
                }

                // build _next[] for all tasks
                for (uint i = 0; i < _rtNexts.Length; i++)
                    mRTs[i]._next = (_rtNexts[i].ToArray());
            }

            /// <summary>
            /// Creates the subclass that matches the record's type; each subclass's Init casts the
            /// record to the shape it needs (Task_1, Task_2 or Task_3).
            /// </summary>
            void CreateRT0(PredefTasks.Task_0 t)
            {
                RTBase_0 rt = null;
                switch (t.m_Type)
                {
                    case PredefTasks.Type.Build:
                        rt = new RTBuild();
                        break;
                    case PredefTasks.Type.Upgrade:
                        rt = new RTUpgrade();
                        break;
                    case PredefTasks.Type.Single:
                        rt = new RTSingle();
                        break;
                    case PredefTasks.Type.Train:
                        rt = new RTTrain();
                        break;
                    case PredefTasks.Type.Research:
                        rt = new RTResearch();
                        break;
                    case PredefTasks.Type.Exchange:
                        rt = new RTExchange();
                        break;
                }
                rt.Init(t);
                mRTs[t.m_Id - 1] = rt;
            }

            void SetRelations(PredefTasks.Task_0 t)
            {
                // Each link is stored twice, as a _previous slot and as a successor entry.
                // Example: task 5 with m_PreviousIds {2, 3} gets _previous = [task 2, task 3], and
                // task 5 is added to _rtNexts[1] and _rtNexts[2].
                var rt = mRTs[t.m_Id - 1];
                // 설정해줄 previous의 수와 m_PreviousIds의 크기는 항상 일치한다는 것을 유의!
                for (int i = 0; i < t.m_PreviousIds.Length; i++)
                {
                    int pid = t.m_PreviousIds[i] - 1;
                    rt._previous[i] = (mRTs[pid]);
                    _rtNexts[pid].Add(rt);
                }
            }
        }

        class RuntimeCache
        {
            internal List<RuntimeTask> _activeTasks;
            internal int _rewardableCount;
            internal bool _st_u;

            /// <summary>
            /// Walks the graph from rt (task 1, as passed by EvtGetTaskData), then sorts by Id so
            /// HeadTask scans the lowest ids first.
            /// </summary>
            public RuntimeCache(RuntimeTask rt, string finish)
            {
                _activeTasks = new List<RuntimeTask>();

                FindActiveTasks(rt, finish);
                _activeTasks.Sort();
            }

            // true - 보상 받은 미션;
            // false - 완료하지 못한, 또는 완료했지만 보상 받지 못한 미션
            static bool IsTaskRewarded(RuntimeTask rt, string f)
            {
                // A null slot is a predecessor already removed by RemovePrevious, so it counts as
                // rewarded.
                if (rt == null)
                    return true;

                int id = rt.Id; // 전에 보상 받은 미션
                if (id == 0)
                    return false; // 원래 완료 목록에 들어가면 안되는 미션
                else if (id > f.Length)
                    return false; // 전에 완료하지 못한 미션
                // The finish string holds one character per id from 1 upward. Example: f = "110"
                // means tasks 1 and 2 are rewarded, task 3 is not, and task 4 (beyond the string)
                // is not.
                return f[id - 1] == '1';
            }

            /// <summary>
            /// Clears only the slot holding target; slots for other predecessors keep blocking the
            /// task.
            /// </summary>
            internal static void RemovePrevious(RuntimeTask from, RuntimeTask target)
            {
                if (from._previous != null)
                {
                    int i = Array.IndexOf(from._previous, target);
                    if (i >= 0)
                        from._previous[i] = null;
                }
            }

            /// <summary>
            /// A task with several predecessors can be reached more than once, so duplicates are
            /// ignored; Closed tasks never become active.
            /// </summary>
            void ActiveTask(RuntimeTask rt, bool checkComplete = false)
            {
                if (_activeTasks.Contains(rt))
                    return;

                if (rt.Priority == PredefTasks.Priority.Closed)
                    return;

                _activeTasks.Add(rt);
                rt.Active();
                if (checkComplete && rt.IsComplete)
                    _rewardableCount++;
            }

            /// <summary>
            /// Depth-first walk. A rewarded task drops its link from each successor and recurses
            /// into it. A task that is not rewarded becomes active only when every remaining
            /// predecessor is rewarded; otherwise it waits for another branch to reach it. Example:
            /// with f = "11", task 1 leading to tasks 2 and 3, and task 4 needing 2 and 3, the
            /// visit from 2 finds task 3 unrewarded and stops, then the visit from 1 reaches task
            /// 3, whose slot is null, and activates it.
            /// </summary>
            void FindActiveTasks(RuntimeTask rt, string f)
            {
                if (IsTaskRewarded(rt, f))
                {
                    if (rt._next == null)
                        return;

                    foreach (RuntimeTask next in rt._next)
                    {
                        RemovePrevious(next, rt);
                        FindActiveTasks(next, f);
                    }
                    rt._next = null; // 오로지 성능을 위한 처리이며, 절대 꼭 필요한 작업은 아니다.
                }
                else
                {
                    if (rt._previous != null)
                    {
                        foreach (var prev in rt._previous)
                        {
                            if (!IsTaskRewarded(prev, f))
                                return;
                        }
                    }
                    ActiveTask(rt, false);
                }
            }
            
            /// <summary>
            /// Called after the server accepts a claim. It removes the task from the active list,
            /// clears its slot in each successor, and activates a successor once none of its slots
            /// are still set. Example: task 4 needing 2 and 3 unlocks only when the second of those
            /// two is rewarded.
            /// </summary>
            internal void RewardTask(RuntimeTask rt)
            {
                _activeTasks.Remove(rt);
                foreach (var next in rt._next)
                {
                    RemovePrevious(next, rt);
                    bool ready = true;
                    if (next._previous != null)
                    {
                        foreach (var prev in next._previous)
                        {
                            if (prev != null)
                            {
                                ready = false;
                                break;
                            }
                        }
                    }
                    if (ready)
                    {
                        ActiveTask(next);
                        // Sorting after each addition keeps the list in Id order for HeadTask.
                        _activeTasks.Sort();
                    }
                }
                rt._next = null; // 오로지 성능을 위한 처리이며, 절대 꼭 필요한 작업은 아니다.
            }
        }

        #endregion

        #region Finish

        /// <summary>
        /// Runs one claim as a chain of callbacks: bag capacity, gold overflow confirmation, food
        /// overflow confirmation, gem check, the EvtRewardTask request, then Complete. Construction
        /// starts the chain at once.
        /// </summary>
        internal class RewardFlow
        {
            TaskBriefBoxUI.Common _cui;
            RuntimeTask _rt;
            Action<RuntimeTask> _complete;

            public RewardFlow(TaskBriefBoxUI.Common commonUI, RuntimeTask rt, Action<RuntimeTask> complete = null)
            {
                _cui = commonUI;
                _rt = rt;
                _complete = complete;

                CheckCapcity();
            }

            public RuntimeTask Data
            {
                get { return _rt; }
            }

            void CheckCapcity()
            {
                // The claim button stays hidden while the chain runs; each exit that stops the
                // chain turns it back on.
                _cui.m_RootBtnClaim.SetActive(false);

                // 아이템 보상을 받을 때, 가방이 넘치는 경우
                PredefTasks.ItemReward[] items = _rt.GetItems();
                // A nonzero capacity result stops the claim without a dialog.
                if (items != null && items.Length > 0 && XCItemDataManager.CheckBagCapacity(items, true) != 0)
                {
                    _cui.m_RootBtnClaim.SetActive(true);
                    return;
                }

                PlayerData playerData = XCPlayerManager.instance.Player;

                // 타운홀 금고를 초과하는 금액만큼 골드를 받을 때
                int rewardGold = _rt.GetReward(Resource.RESOURCE_Gold);
                if (rewardGold > 0)
                {
                    // Example: 900 gold held, 300 rewarded, 1000 maximum gives 200 over, which is
                    // shown in the warning. The dialog calls GoldFullComfirm with the player's
                    // answer.
                    int overAmount = playerData.GetGold() + rewardGold - playerData.GetGoldMax();
                    if (overAmount > 0) // 확인창
                    {
                        EFGlobal.instance.dialogUI.InitComplex(GoldFullComfirm,
                            string.Format(L.MSG_GoldFullTips, overAmount), L.SBM_WARNING);
                        return;
                    }
                }

                // No gold overflow, so the food check runs directly.
                GoldFullComfirm(true);
            }

            void GoldFullComfirm(bool confirm)
            {
                if (!confirm)
                {
                    _cui.m_RootBtnClaim.SetActive(true);
                    return;
                }

                PlayerData playerData = XCPlayerManager.instance.Player;

                // 타운홀 금고를 초과하는 금액만큼 식량을 받을 때
                int rewardFood = _rt.GetReward(Resource.RESOURCE_Food);
                if (rewardFood > 0)
                {
                    int overAmount = playerData.GetFood() + rewardFood - playerData.GetFoodMax();
                    if (overAmount > 0) // 확인창
                    {
                        EFGlobal.instance.dialogUI.InitComplex(RequestReward,
                            string.Format(L.MSG_FoodFullTips, overAmount), L.SBM_WARNING);
                        return;
                    }
                }

                RequestReward(true);
            }

            void RequestReward(bool confirm)
            {
                if (!confirm)
                {
                    _cui.m_RootBtnClaim.SetActive(true);
                    return;
                }

                // The callback is set before UseGemCheck runs; when that returns false the chain
                // continues here, otherwise it continues only when the game manager invokes
                // onGemCheckComplete.
                EFGameManager.instance.onGemCheckComplete = GemCheckComplete;
                ProcessingMask.Show();
                if (!EFGameManager.instance.UseGemCheck())
                    GemCheckComplete();
            }

            void GemCheckComplete()
            {
                ProcessingMask.Hide();
                _rt.RequestReward(this);
            }

            /// <summary>
            /// Floors the count at zero while decrementing, then refreshes the claim tips and task
            /// UI, and shows the popup for the new head task or hides it when none remains.
            /// </summary>
            void RefreshUI(RuntimeTask headerTask)
            {
                // 헤더 미션을 UI에 반영
                // UI 상에서 실행적인 문제는 없다.
                // 메모리로만 관리하는 리워드어블 카운트는 실행 흐름에서 벗어나는 경우가 빈번하기 때문에 가급적 조정해준다.
                if (RuntimeTask._rc._rewardableCount > 0)
                    RuntimeTask._rc._rewardableCount--;

                var empUI = EmpireAndRankUI.instance;
                var buildUI = BrareVioManager.instance.buildUI;

                empUI.SendMessage("UpdateTaskClaimableTip", SendMessageOptions.DontRequireReceiver);
                buildUI.UpdateAchievementAndTaskClaimable();
                empUI.RefreshTaskUI();

                if (headerTask == null)
                    buildUI.taskPopup.Hide();
                else
                    buildUI.taskPopup.Show(headerTask);
            }

            void ShowReward()
            {
                // GiftId and GiftCount are appended together, so equal indexes describe one
                // reward; zero amounts are left out.
                PopupItemsData pid = new PopupItemsData();

                int gold = _rt.GetReward(Resource.RESOURCE_Gold);
                int food = _rt.GetReward(Resource.RESOURCE_Food);
                int diamond = _rt.GetReward(Resource.RESOURCE_Diamond);
                int red = _rt.GetReward(Resource.RESOUECE_Red);
                PredefTasks.ItemReward[] itemRewards = _rt.GetItems();

                if (gold > 0)
                {
                    pid.GiftId.Add(EFObjectID.GID_GOLD);
                    pid.GiftCount.Add(gold);
                }
                if (food > 0)
                {
                    pid.GiftId.Add(EFObjectID.GID_FOOD);
                    pid.GiftCount.Add(food);
                }
                if (diamond > 0)
                {
                    pid.GiftId.Add(EFObjectID.GID_DIAMOND);
                    pid.GiftCount.Add(diamond);
                }
                if (red > 0)
                {
                    pid.GiftId.Add(EFObjectID.GID_RED);
                    pid.GiftCount.Add(red);
                }
                if (itemRewards != null && itemRewards.Length > 0)
                {
                    foreach (PredefTasks.ItemReward ir in itemRewards)
                        pid.Items.Add(new Item() { item_code = ir.m_Code, stack = ir.m_Count });
                }

                EFGlobal.instance.popupItems.pushCombineGifts(pid, L.DAILY_MailGet);
            }

            /// <summary>
            /// EvtRewardTask calls this after RuntimeCache.RewardTask, so HeadTask already reflects
            /// newly unlocked tasks; the callback receives that head task, which may be null.
            /// </summary>
            public void Complete()
            {
                int id = _rt.Id;
                if (id > 0)
                    FlurryManager.LogEvent(FlurryManager.EventType.Task2, id.ToString());

                ShowReward();

                RuntimeTask headerTask = RuntimeTask.HeadTask;
                RefreshUI(headerTask);
                if (_complete != null)
                    _complete(headerTask);
            }
        }

        #endregion

        #region Event

        const int ASYNC_ERROR_NONE = WWWManager.NO_ERROR;

        internal class EvtGetTaskData : CommonWWWEvent
        {
            internal EvtGetTaskData()
                : base("mission.getMissionData")
            {
            }

            protected override void response(int code)
            {
                base.response(code);

                // Each response builds a new set of task objects and replaces any earlier cache.
                RuntimeTask[] rts = new InitCache(GameDataLoader.Load<PredefTasks>("PredefTasks")).mRTs;

                string finish = GetString("finish");
                foreach (Hashtable item in GetArrayList("data"))
                {
                    int id = WWWMessage.GetInteger(item["id"]);
                    int value = WWWMessage.GetInteger(item["value"]);
                    // Server ids are 1-based like mRTs' slots; only types that override the
                    // Progress setter keep the value.
                    rts[id - 1].Progress = value;
                }

                // Task 1 is the root from which the cache walks.
                _rc = new RuntimeCache(rts[0], finish);
            }
        }

        class EvtRewardTask : CommonWWWEvent
        {
            RewardFlow _flow;

            internal EvtRewardTask(RewardFlow flow)
                : base("mission.setMission", 0)
            {
                // Rechecks completion before sending; compelete_lv 1 with value 0 is the claim,
                // while EvtUpdateTaskProgress sends compelete_lv 0 with the current progress.
                if (flow.Data.IsRealComplete)
                {
                    AddData("id", flow.Data.Id);
                    AddData("compelete_lv", 1);
                    AddData("value", 0);

                    _flow = flow;
                    WorseAgent.PushMessage(this);
                    ProcessingMask.Show();
                }
            }

            protected override void response(int code)
            {
                ProcessingMask.Hide();
                // On success, any returned balances and items are applied, then the graph is
                // updated before Complete runs, so the UI sees newly active tasks. On any other
                // code the reset message is shown and the flow does not complete.
                switch (code)
                {
                    case ASYNC_ERROR_NONE:
                        XCPlayerManager pm = XCPlayerManager.instance;

                        Hashtable retVal = RecvData;

                        if (retVal.ContainsKey("gem"))
                            pm.Player.InitGem(GetInteger("gem"));

                        if (retVal.ContainsKey("event_score"))
                            EmpireTaskExtraData.Instance.EventScore = GetInteger("event_score");

                        if (retVal.ContainsKey("gold"))
                            pm.Player.InitGold(GetInteger("gold"), 19);

                        if (retVal.ContainsKey("oil"))
                            pm.Player.InitFood(GetInteger("oil"), 19);

                        if (retVal.ContainsKey("items"))
                            XCItemDataManager.CollectLoots(this);

                        _rc.RewardTask(_flow.Data);
                        _flow.Complete();
                        _flow = null;
                        break;

                    default:
                        string str = L.WM_SSOERROR;
                        EFGlobal.instance.MessageNeedReset(str);
                        break;
                }
            }
        }

        class EvtUpdateTaskProgress : CommonWWWEvent
        {
            /// <summary>
            /// Reports the task's current progress under compelete_lv 0; callers create it when a
            /// counter changes.
            /// </summary>
            internal EvtUpdateTaskProgress(RuntimeTask rt)
                : base("mission.setMission", 1)
            {
                AddData("id", rt.Id);
                AddData("compelete_lv", 0);
                AddData("value", rt.Progress);
            }

            protected override void response(int code)
            {
                switch (code)
                {
                    case ASYNC_ERROR_NONE:
                        break;

                    default:
                        string str = null;
                        EFGlobal.instance.MessageNeedReset(str);
                        break;
                }
            }
        }

        #endregion
    }

