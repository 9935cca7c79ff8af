/*
 * Runs popup windows that scale from 1.1 down to 1 when opening and from 1 up to 1.1 when closing.
 * Open records the window in a static list chosen by its GameObject layer, and can first close the
 * other windows on that layer. Close either starts the closing tween or finishes at once. While
 * the component is enabled, Update moves mTweenParam toward 1; on reaching it, Update disables
 * itself and calls OnOpenComplete, or hides the object and calls OnCloseComplete. OnCloseComplete
 * reads the static lists through HasOpenedUI before calling RuntimeTask.CheckUpdateState.
 */
using System.Collections.Generic;
using COCLocalization;
using UnityEngine;

/// <summary>
/// 大部分UI弹出窗口的基类
/// </summary>
[ValvaTix.AutoRecycle]
public abstract class CocUIBase : MonoBehaviour
{
    /// <summary>
    /// 弹出窗口的生命周期：
    /// 弹出 -> 弹出效果 -> 打开状态 -> 关闭 -> 关闭效果 -> 已经关闭
    /// Local
    /// </summary>
    internal enum State
    {
        /// <summary>
        /// Default value of mState, held until the first Open or Close; IsOpenedUI and HasOpenedUI
        /// count it as not open.
        /// </summary>
        Unknown,
        Opening,
        Closing,
        Opened,
        Closed,
    }

    /// <summary>
    /// 最小缩放比
    /// </summary>
    private const float cScale = 1.1f;
    /// <summary>
    /// Tween speed per second: each frame adds 10 × smoothDeltaTime, so at 60 fps (about 0.0167 s a
    /// frame) a tween takes about six frames, roughly 0.1 s.
    /// </summary>
    private const float cStep = 10f;

    /// <summary>
    /// 弹出窗口当前状态
    /// </summary>
    private State mState;
    /// <summary>
    /// Lerp start point: 1.1 while opening and 1 while closing.
    /// </summary>
    private Vector3 mBeginScale;
    /// <summary>
    /// Lerp end point: 1 while opening and 1.1 while closing.
    /// </summary>
    private Vector3 mFinalScale;
    /// <summary>
    /// Tween progress in 0..1, reset to 0 by Open and by a non-immediate Close.
    /// </summary>
    private float mTweenParam;
    /// <summary>
    /// One list per layer index, with 32 slots for Unity's layers 0..31; Open creates each slot's
    /// list the first time that layer is used.
    /// </summary>
    private static List<CocUIBase>[] sOpendUIs;

    /// <summary>
    /// 构建
    /// </summary>
    protected CocUIBase()
    {
    }

    static CocUIBase()
    {
        if (sOpendUIs == null)
        {
            sOpendUIs = new List<CocUIBase>[32];
        }
    }

    /// <summary>
    /// 清除所有的UI
    /// </summary>
    public static void Clear()
    {
        // Drops every list without closing any window, so windows keep whatever state they were
        // in.
        sOpendUIs = new List<CocUIBase>[32];
    }

    /// <summary>
    /// 初始化组件
    /// </summary>
    protected virtual void Awake()
    {
    }

    /// <summary>
    /// 执行打开
    /// </summary>
    /// <param name="closePre">是否关闭之前已经弹出的窗口</param>
    protected void Open(bool closePre = true)
    {
        // The layer indexes the array directly, so a window's group is decided by its layer alone.
        List<CocUIBase> uiStack = sOpendUIs[gameObject.layer];
        if (uiStack == null)
        {
            uiStack = new List<CocUIBase>();
            sOpendUIs[gameObject.layer] = uiStack;
        }
        else if (closePre)
        {
            // Windows that are already closing or closed are skipped; the rest get the animated
            // Close, not an immediate one.
            for (int i = 0; i < uiStack.Count; ++i)
            {
                CocUIBase ui = uiStack[i];
                if (ui != null && ui != this && ui.mState != State.Closed && ui.mState != State.Closing)
                {
                    ui.Close();
                }
            }
            // After this only the window being opened stays in the list; Close itself never
            // removes entries.
            uiStack.Clear();
        }

        uiStack.Add(this);
        gameObject.SetActive(true);
        mFinalScale = Vector3.one;
        // Opening starts 10% larger and shrinks to normal size.
        mBeginScale = mFinalScale * cScale;
        mTweenParam = 0f;
        transform.localScale = mBeginScale;
        // Update only runs while enabled, so this starts the tween.
        enabled = true;
        mState = State.Opening;
        // The state is already Opening here, so IsOpenedUI returns true inside OnOpen.
        OnOpen();
    }

    /// <summary>
    /// 执行关闭
    /// </summary>
    protected void Close()
    {
        Close(false);
    }

    /// <summary>
    /// 执行关闭
    /// </summary>
    /// <param name="immediately">是否采用立即关闭，关闭效果将消失</param>
    protected void Close(bool immediately)
    {
        // Unity's bool conversion is false for a destroyed object, so closing a destroyed window
        // does nothing.
        if (!this)
        {
            return;
        }
        mBeginScale = Vector3.one;
        if (immediately)
        {
            // The immediate path skips the tween and does in one call what Update does at the end
            // of a closing tween, calling OnClose and then OnCloseComplete.
            enabled = false;
            mState = State.Closed;
            gameObject.SetActive(false);
            transform.localScale = mBeginScale;
            OnClose();
            OnCloseComplete();
        }
        else
        {
            // Closing grows from 1 to 1.1 before the object is hidden.
            mFinalScale = mBeginScale * cScale;
            mTweenParam = 0f;
            enabled = true;
            mState = State.Closing;
            OnClose();
        }
    }

    internal State UIState
    {
        get { return mState; }
    }

    /// <summary>
    /// 检查是否有打开的UI
    /// </summary>
    internal static bool HasOpenedUI
    {
        get
        {
            // Scans every layer; an entry in Opening or Opened state on any layer makes this true.
            foreach (List<CocUIBase> uiStack in sOpendUIs)
            {
                if (uiStack == null)
                {
                    continue;
                }
                foreach (CocUIBase ui in uiStack)
                {
                    if (ui != null)
                    {
                        if (ui.mState == State.Opened || ui.mState == State.Opening)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// 检查某个UI是否打开
    /// </summary>
    internal static bool IsOpenedUI(CocUIBase ui)
    {
        if (ui == null)
        {
            return false;
        }
        switch (ui.mState)
        {
            case State.Opened:
            case State.Opening:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// 被弹出UI打开时调用
    /// </summary>
    protected virtual void OnOpen()
    {
    }

    /// <summary>
    /// 被弹出UI被关闭时调用
    /// </summary>
    protected virtual void OnClose()
    {
    }

    /// <summary>
    /// 被弹出UI打开完成可操作的状态
    /// </summary>
    protected virtual void OnOpenComplete()
    {
    }

    /// <summary>
    /// 被弹出UI关闭完成，不可操作的状态
    /// </summary>
    protected virtual void OnCloseComplete()
    {
        // The update check runs only when the config flag is set and no window on any layer is
        // opening or open. Overrides must call base to keep this.
        if (!XCSaveDataManager.instance.configData.taskAutoShowUpdate)
        {
            return;
        }

        if (HasOpenedUI)
        {
            return;
        }

        RuntimeTask.CheckUpdateState();
    }

    protected virtual void Update()
    {
        switch (mState)
        {
            case State.Opening:
            {
                // Clamp01 caps the value at 1, so the last frame lands exactly on mFinalScale.
                mTweenParam = Mathf.Clamp01(mTweenParam + cStep * Time.smoothDeltaTime);
                transform.localScale = Vector3.Lerp(mBeginScale, mFinalScale, mTweenParam);
                if (mTweenParam >= 1f)
                {
                    // Disabling stops Update until the next Open or Close.
                    enabled = false;
                    mState = State.Opened;
                    OnOpenComplete();
                }
                break;
            }
            case State.Closing:
            {
                mTweenParam = Mathf.Clamp01(mTweenParam + cStep * Time.smoothDeltaTime);
                transform.localScale = Vector3.Lerp(mBeginScale, mFinalScale, mTweenParam);
                if (mTweenParam >= 1f)
                {
                    enabled = false;
                    mState = State.Closed;
                    gameObject.SetActive(false);
                    // Resets the hidden object from 1.1 back to scale 1.
                    transform.localScale = mBeginScale;
                    OnCloseComplete();
                }
                break;
            }
        }
    }
}
