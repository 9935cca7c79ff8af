using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 任务引导：按RuntimeTask.Guide的步骤，逐个等待玩家点击指定的按钮。
/// 步骤可以嵌套（yield return另一个IEnumerator），yield return CancelObject则放弃整个引导。
/// </summary>
public class TaskGuide : MonoBehaviour
{
    // 按钮消失超过这个时间（秒），认为玩家离开了引导
    const float kLostTime = 5f;

    public static readonly object CancelObject = new object();

    static TaskGuide sInstance;

    Stack<IEnumerator> mSteps = new Stack<IEnumerator>();

    public static void Run(IEnumerator guide)
    {
        if (guide == null)
            return;

        if (sInstance == null)
        {
            GameObject go = new GameObject("TaskGuide");
            DontDestroyOnLoad(go);
            sInstance = go.AddComponent<TaskGuide>();
        }
        sInstance.StopAllCoroutines();
        sInstance._Clear();
        sInstance.mSteps.Push(guide);
        sInstance.StartCoroutine(sInstance._Run());
    }

    void _Clear()
    {
        while (mSteps.Count > 0)
        {
            IDisposable step = mSteps.Pop() as IDisposable;
            if (step != null)
                step.Dispose();
        }
    }

    IEnumerator _Run()
    {
        while (mSteps.Count > 0)
        {
            IEnumerator step = mSteps.Peek();
            bool next;
            try
            {
                next = step.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                _Clear();
                yield break;
            }

            if (!next)
            {
                mSteps.Pop();
                continue;
            }

            object current = step.Current;
            if (current == CancelObject)
            {
                _Clear();
                yield break;
            }
            if (current is IEnumerator)
                mSteps.Push((IEnumerator)current);
            else
                yield return current;
        }
    }

    /// <summary>
    /// 等待玩家点击路径所指的按钮；scrollTo为true时，先把按钮滚动到所在裁剪面板的中央
    /// </summary>
    public static IEnumerator ClickButton(string path, bool scrollTo = false)
    {
        return Click(delegate { return GameObject.Find(path); }, scrollTo);
    }

    internal static IEnumerator Click(Func<GameObject> find, bool scrollTo)
    {
        bool clicked = false;
        UIEventListener.VoidDelegate onClick = delegate { clicked = true; };
        UIEventListener listener = null;
        float lost = 0f;

        while (!clicked)
        {
            GameObject go = find();
            if (go == null)
            {
                lost += Time.deltaTime;
                if (lost > kLostTime && !XCSaveDataManager.instance.configData.taskGuideNonCancel)
                    break;
            }
            else
            {
                lost = 0f;
                if (listener == null || listener.gameObject != go)
                {
                    if (listener != null)
                        listener.onClick -= onClick;
                    listener = go.GetComponent<UIEventListener>();
                    if (listener == null)
                        listener = go.AddComponent<UIEventListener>();
                    listener.onClick += onClick;
                    if (scrollTo)
                        _ScrollTo(go);
                }
            }
            yield return null;
        }

        if (listener != null)
            listener.onClick -= onClick;
        if (!clicked)
            yield return CancelObject;
    }

    static void _ScrollTo(GameObject go)
    {
        UIDraggablePanel dp = NGUITools.FindInParents<UIDraggablePanel>(go);
        if (dp == null)
            return;
        Vector3 pos = dp.transform.InverseTransformPoint(go.transform.position);
        Vector4 clip = dp.panel.clipRange;
        dp.MoveRelative(Vector3.Scale(new Vector3(clip.x - pos.x, clip.y - pos.y, 0f), dp.scale));
        dp.RestrictWithinBounds(true);
    }

    /// <summary>
    /// 镜头移到建筑并选中它，建筑的操作按钮随之出现
    /// </summary>
    public static IEnumerator SelectBuilding(GameObject building)
    {
        BrareVioManager.SetCameraPosition(building.transform.position);
        XCBuildSceneManager bsm = EFCamera.instance.buildSceneManager;
        if (bsm.Selected != building)
        {
            bsm.OnPress(building, building.transform.position);
            bsm.OnRelease();
        }
        yield return null;
    }
}
