using System.Collections;
using COCLocalization;
using UnityEngine;

/// <summary>
/// 任务的扩展：数表中的自定义任务（PredefTasks.Task_C）和引导中的背包操作。
/// 自定义任务的m_Guide为任务代号（描述为L.TK_Desc+代号），m_1为需要完成的次数。
/// </summary>
static class TaskExtend
{
    internal static RuntimeTask CreateCustom(PredefTasks.Task_C t)
    {
        return new RTEvent(t.m_Guide).Init(t);
    }

    /// <summary>
    /// 等待玩家在背包中点选该物品（打开物品对话框）
    /// </summary>
    internal static IEnumerator SelectItemInBag(string itemCode)
    {
        return TaskGuide.Click(delegate
        {
            foreach (UIItemRef r in Object.FindObjectsOfType<UIItemRef>())
            {
                if (r.type == UIItemRef.ItemRefType.InBag && r.itRef != null && r.itRef.item_code == itemCode)
                    return r.gameObject;
            }
            return null;
        }, true);
    }

    // 由游戏事件累计完成次数的任务：BN荣誉战，C提高装备等级，EE给英雄穿装备，EM喂英雄，VI查看邮件
    class RTEvent : RuntimeTask.RTCustom
    {
        readonly string _code;
        WorseInt _count;
        WorseInt _prog;

        internal RTEvent(string code)
        {
            _code = code;
        }

        protected override void Init(int data)
        {
            _count = Mathf.Max(1, data);
            _prog = 0;
        }

        internal override string Desc
        {
            get { return L.GetString("TK_Desc" + _code); }
        }

        public override int Progress
        {
            get { return _prog; }
            protected set
            {
                if (_prog == 0)
                    _prog = value;
            }
        }

        public override int MaxProgress
        {
            get { return _count; }
        }

        public override bool HasProgress
        {
            get { return (int)_count > 1; }
        }

        protected override bool IsRealComplete
        {
            get { return _SetComplete(Progress >= MaxProgress); }
        }

        void _Count(string code)
        {
            if (code != _code)
                return;
            int prog = _prog + 1;
            _prog = prog;
            _SetComplete(prog >= MaxProgress);
        }

        protected override void OnMultiPlay(int star)
        {
            _Count("BN");
        }

        protected override void OnItemUpgraded()
        {
            _Count("C");
        }

        protected override void OnHeroEquip()
        {
            _Count("EE");
        }

        protected override void OnHeroEat()
        {
            _Count("EM");
        }

        protected override void OnMailRead(string id)
        {
            _Count("VI");
        }
    }
}
