/*
 * Scrolls queued announcement text right to left across a banner, one message at a time. Each
 * added message goes into one of two queues with a repeat count, and the first one added while
 * idle starts the scroll. When the text has fully passed the left edge, the next message is taken
 * from the player queue before the GM queue. It goes back to the tail while repeats remain. When
 * both queues are empty the popup closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIAssistedText : AUiPop
{
    public static UIAssistedText sInstance = null;

    /// <summary>
    /// Registers the single instance and makes sure a colour effect is bound to the label, starting
    /// with colour off so ordinary messages show plain.
    /// </summary>
    private void Awake()
    {
        sInstance = this;
        curMessage = null;
        gmMessages = new List<MsgConfig>();
        playerMessages = new List<MsgConfig>();

        mColorful = GetComponent<UIColorfulEffect>();
        if (null == mColorful)
        {
            mColorful = gameObject.AddComponent<UIColorfulEffect>();
        }
        mColorful.mLabel = txtMsg;
        mColorful.CloseColor();
    }

    void OnDestroy()
    {
        sInstance = null;
    }

    private void Start()
    {
        mTxtStartPos = txtMsg.cachedTransform.localPosition;
        mLastRealTime = Time.realtimeSinceStartup;
        Vector3 scale = bg.localScale;
        float uiHeight = NGUITools.FindInParents<UIRoot>(gameObject).activeHeight;
        // Turns the UIRoot's virtual height into a virtual width using the screen aspect, e.g.
        // activeHeight 720 on 1920x1080 gives 720/1080*1920 = 1280, so the background spans the
        // screen plus one label scale.
        float uiWidth = ((float)uiHeight) / Screen.height * Screen.width;
        scale.x = uiWidth + txtMsg.cachedTransform.localScale.x;
        bg.localScale = scale;
    }

    void Update()
    {
        updateScrollingText();
    }

    public void addGmText(string txt, int times)
    {
        addDynamicText(MsgType.Gm, txt, times);
    }
    public void addPlayerText(string txt)
    {
        // The larger the player backlog, the fewer the repeats: more than 12 queued gives 1
        // showing, 7 to 12 gives 2, otherwise 3.
        if (playerMessages.Count > 12)
        {
            addDynamicText(MsgType.Player, txt, 1);
        }
        else if (playerMessages.Count > 6)
        {
            addDynamicText(MsgType.Player, txt, 2);
        }
        else
        {
            addDynamicText(MsgType.Player, txt, 3);
        }
    }
    public void addFreeText(string txt)
    {
        addDynamicText(MsgType.Free, txt, 3);
    }
    void addDynamicText(MsgType type, string txt, int times)
    {
        MsgConfig msg = null;
        msg = new MsgConfig();
        msg.type = type;
        msg.message = txt;
        msg.times = times;
        msg.spc = false;
        if (MsgType.Gm == type)
        {
            gmMessages.Add(msg);
        }
        else if (MsgType.Player == type)
        {
            playerMessages.Add(msg);
        }
        else if (MsgType.Free == type)
        {
            // Free messages share the player queue but set spc, which turns on the colour effect
            // when they are shown.
            msg.spc = true;
            playerMessages.Add(msg);
        }
        // A message is started only when none is scrolling, so a new one waits in its queue
        // instead of interrupting the current text.
        if (null == curMessage)
        {
            reloadText();
        }
    }

    void updateScrollingText()
    {
        bool changeMsg = false;
        if (null == curMessage)
        {
            return;
        }

        mTxtStartPos.x -= speed * Time.unscaledDeltaTime;
        // The text counts as gone once x is further left than its own width plus half the
        // background width.
        if (mTxtStartPos.x < -mMsgWidth - sprBg.cachedTransform.localScale.x / 2)
        {
            mTxtStartPos.x = sprBg.cachedTransform.localScale.x;
            changeMsg = true;
        }
        txtMsg.cachedTransform.localPosition = mTxtStartPos;
        if (changeMsg)
        {
            reloadText();
        }
    }
    void reloadText()
    {
        curMessage = nextMessage(curMessage);
        if (null == curMessage)
        {
            close();
            return;
        }
        repositionMsg();
    }
    void repositionMsg()
    {
        if (curMessage.spc)
        {
            mColorful.StartColor();
        }
        else
        {
            mColorful.CloseColor();
        }
        mTxtStartPos.x = (sprBg.cachedTransform.localScale.x) / 2;
        txtMsg.text = curMessage.message;
        // Label width in local units, scale times relative size, used by updateScrollingText to
        // detect when the text has left.
        mMsgWidth = (txtMsg.cachedTransform.localScale.x * txtMsg.relativeSize.x);
        open();
    }

    float DeltaTime
    {
        get
        {
            float d = Time.deltaTime;
            if (ignoreTimeScale)
            {
                // With ignoreTimeScale set, each read returns real seconds since the previous read
                // and resets the mark, so a second read in the same frame gives nearly zero.
                d = Time.realtimeSinceStartup - mLastRealTime;
                mLastRealTime = Time.realtimeSinceStartup;
            }
            return d;
        }
    }
    MsgConfig nextMessage(MsgConfig curMsg)
    {
        if (null == curMsg)
        {
            // Player and free messages take priority; GM messages show only while that queue is
            // empty.
            curMsg = getMsgWithCheck(playerMessages);
            if (null == curMsg)
            {
                curMsg = getMsgWithCheck(gmMessages);
            }
        }
        else
        {
            curMsg = getMsgWithCheck(playerMessages);
            if (null == curMsg)
            {
                curMsg = getMsgWithCheck(gmMessages);
            }
        }
        return curMsg;
    }
    MsgConfig getMsgWithCheck(List<MsgConfig> srcMsgs)
    {
        MsgConfig msg = null;
        if (srcMsgs.Count <= 0)
        {
            return null;
        }
        // Round robin: the head is taken and its count drops, and with count left it moves to the
        // tail, so a message with times 3 is shown three times interleaved with the others.
        msg = srcMsgs[0];
        msg.times--;
        srcMsgs.Remove(msg);
        if (msg.times > 0)
        {
            srcMsgs.Add(msg);
        }
        return msg;
    }
    public float speed = 2.0f;
    public bool ignoreTimeScale;
    public UISprite sprBg;
    public UILabel txtMsg;
    List<MsgConfig> gmMessages;
    List<MsgConfig> playerMessages;
    MsgConfig curMessage;
    Vector3 mTxtStartPos = Vector3.zero;
    private float mLastRealTime;
    private float mMsgWidth;
    public Transform bg;
    private UIColorfulEffect mColorful;
    private class MsgConfig
    {
        public MsgType type = MsgType.Player;
        public string message;
        public int times = 0;
        public bool spc = false;
    }
    private enum MsgType
    {
        Gm = 0,
        Player = 1,
        Free = 2
    }
}
