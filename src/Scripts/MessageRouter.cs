/*
 * Routes messages between scene objects by receiver ID. Each message is looked up in the active
 * scene manager and dropped if the receiver is missing or in the Destroy state. One whose delivery
 * time lies ahead is held in a list; otherwise it is fed to the receiver's state machine. A
 * set-state message becomes an Exit for the old state and an Enter for the new one, while other
 * messages go to the current state with STATE_Gobal as the fallback. Delayed messages move only
 * when UpdateLogic runs, and they are timed in real time, so Time.timeScale does not stretch them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 消息
/// </summary>
public class MessageRouter : MonoBehaviour
{
    //延迟执行的消息队列
    private List<EFMessage> mDelayedMsgList;

    //静态实例
    private static MessageRouter mInstance = null;
    //实例
    public static MessageRouter instance
    {
        get
        {
            return mInstance;
        }
    }

    //初始化
    void Awake()
    {
        // The last MessageRouter to run Awake becomes the instance; before any Awake, instance is
        // null.
        mInstance = this;
        mDelayedMsgList = new List<EFMessage>();
    }

    //循环消息
    public void UpdateLogic()
    {
        // Unity does not call this by itself, so delayed messages wait until some caller invokes
        // UpdateLogic.
        ProcessDelayedMessage();
    }

    //发送消息
    public void SendMessage(EFMessageID msgID, int recvID, int sendID, float delay = 0)
    {
        EFMessage msg = new EFMessage();

        msg.messageID = msgID;
        msg.receiver = recvID;
        msg.sender = sendID;
        // With delay 0 the delivery time equals the current real time, which is not later than
        // now, so delivery happens immediately.
        msg.deliveryTime = Time.realtimeSinceStartup + delay;

        RouteMessage(msg);
    }

    //发送设置状态消息
    public void SendSetStateMessage(EFStateID stateID, int recvID, int sendID, float delay = 0)
    {
        SetStateMsg msg = new SetStateMsg();

        msg.sender = sendID;
        msg.receiver = recvID;
        msg.stateID = stateID;
        msg.deliveryTime = Time.realtimeSinceStartup + delay;

        RouteMessage(msg);
    }

    //发送设置冰冻状态消息
    public void SendSetStateIceMessage(int recvID, int sendID, float freezeTime, float delay = 0)
    {
        SetStateMsg msg = new SetStateMsg();

        msg.sender = sendID;
        msg.receiver = recvID;
        msg.deliveryTime = Time.realtimeSinceStartup + delay;

        msg.stateID = EFStateID.STATE_Ice;
        // floatParam carries the freeze time into the Enter message that RouteMessageHelper builds
        // for the Ice state.
        msg.floatParam = freezeTime;

        RouteMessage(msg);
    }

    /// <summary>
    /// 发送击飞状态消息
    /// </summary>
    /// <param name="recvID"></param>
    /// <param name="sendID"></param>
    /// <param name="flyTime"></param>
    /// <param name="delay"></param>
    public void SendSetStaHitFlyMessage(int recvID, int sendID, float flyTime, float delay = 0)
    {
        SetStateMsg msg = new SetStateMsg();

        msg.sender = sendID;
        msg.receiver = recvID;
        msg.deliveryTime = Time.realtimeSinceStartup + delay;

        msg.stateID = EFStateID.STATE_HitFly;
        // floatParam carries the knock-up duration that StateHitFly passes to FlyHit.
        msg.floatParam = flyTime;

        RouteMessage(msg);
    }

    //发送攻击消息
    public void SendAttackMessage(int damage, int recvID, int sendID, bool ignoreArmor = false, EFObjectID attackID = EFObjectID.ID_None, int hitRate = 0, int crtDamage = 0, float delay = 0, bool isCrt = false)
    {
        AttackMsg msg = new AttackMsg();

        msg.sender = sendID;
        msg.receiver = recvID;
        msg.damage = (WorseInt)damage;
        msg.ignoreArmor = ignoreArmor;
        msg.hitRate = (WorseInt)hitRate;
        msg.crtDamage = (WorseInt)crtDamage;
        msg.deliveryTime = Time.realtimeSinceStartup+delay;
        msg.isCrtical = isCrt;
        msg.attackID = attackID;

        RouteMessage(msg);
    }

    /// <summary>
    /// 发送击退消息
    /// </summary>
    /// <param name="center"></param>
    /// <param name="recvID"></param>
    /// <param name="sendID"></param>
    /// <param name="delay"></param>
    public void SendShockBackMessage(Vector3 center, int recvID, int sendID, float delay = 0)
    {
        ShockBackMsg msg = new ShockBackMsg();
        msg.sender = sendID;
        msg.receiver = recvID;
        msg.shockCenter = center;
        msg.deliveryTime = Time.realtimeSinceStartup + delay;

        RouteMessage(msg);
    }

    //消息分发
    void RouteMessage(EFMessage msg)
    {
        // An ID the scene manager does not know drops the message silently.
        EFObject recv = EFCamera.instance.activeSceneManager.GetObjectFromID(msg.receiver);

        if (recv == null) { return; }

        RouteMessageHelper(recv, msg);
    }

    //消息分发辅助
    void RouteMessageHelper(EFObject obj, EFMessage msg)
    {
        //将要被销毁的物体，不接受消息
        if(obj.State == EFStateID.STATE_Destroy)
        {
            // Objects already in the Destroy state receive nothing, and their future messages are
            // not even stored.
            return;
        }

        //延迟消息，存储等待
        if (msg.deliveryTime > Time.realtimeSinceStartup)
        {
            // Stored messages are routed again from ProcessDelayedMessage once they are due.
            StoreDelayedMessage(msg);
            return;
        }

        //转换状态消息，需要额外退出前一个状态、转入后一个状态
        if (msg.messageID == EFMessageID.MSG_RESERVED_SetState)
        {
            // The Exit is processed in the old state before State changes. The same object is then
            // reused as the Enter for the new state, carrying the caller's floatParam. The cast
            // relies on any MSG_RESERVED_SetState message being a SetStateMsg.
            EFMessage exitMsg = new EFMessage();
            exitMsg.messageID = EFMessageID.MSG_RESERVED_Exit;
            exitMsg.sender = msg.sender;
            exitMsg.receiver = msg.receiver;
            obj.ProcessStateMachine(obj.State, exitMsg);

            obj.State = (msg as SetStateMsg).stateID;
            exitMsg.floatParam = msg.floatParam;
            exitMsg.messageID = EFMessageID.MSG_RESERVED_Enter;
            obj.ProcessStateMachine(obj.State, exitMsg);
        }       
        //交给主状态处理
        else if (!obj.ProcessStateMachine(obj.State, msg))
        {
            //交给全局状态处理
            obj.ProcessStateMachine(EFStateID.STATE_Gobal, msg);
        }
    }

    //保存延迟消息
    void StoreDelayedMessage(EFMessage msg)
    {
        mDelayedMsgList.Add(msg);
    }

    //清除指定发送者ID的延迟消息
    public void RemoveDelayedMessage(int senderID)
    {
        // Matches on sender, not receiver, and walks backwards so that RemoveAt does not shift
        // entries still to be visited.
        for (int i = mDelayedMsgList.Count - 1; i >= 0; i--)
        {
            if (mDelayedMsgList[i].sender == senderID)
            {
                mDelayedMsgList.RemoveAt(i);
            }
        }
    }

    //处理延迟消息
    void ProcessDelayedMessage()
    {
        //投递到指定的物体
        for (int i = 0; i < mDelayedMsgList.Count; i++)
        {
            //延迟时间到了
            if (mDelayedMsgList[i].deliveryTime <= Time.realtimeSinceStartup)
            {
                // Being due now, the message is delivered at once rather than stored again.
                RouteMessage(mDelayedMsgList[i]);
                //消息已经被处理，删除
                mDelayedMsgList.RemoveAt(i);
            }
        }
    }

    //清除
    public void Clear()
    {
        // Discards all pending delayed messages without delivering them.
        mDelayedMsgList.Clear();        
    }
}

//消息
public class EFMessage
{
    public EFMessageID messageID;           //消息ID    
    public int          sender;             //发送者
    public int          receiver;           //接受者
    /// <summary>
    /// Absolute time on Time.realtimeSinceStartup, not a relative delay.
    /// </summary>
    public float        deliveryTime;       //投递时间
    /// <summary>
    /// Duration used by the Ice and HitFly set-state messages; it is passed on in the Enter
    /// message.
    /// </summary>
    public float        floatParam;         //浮点数参数

}

//状态消息
public class SetStateMsg : EFMessage
{
    public EFStateID    stateID;            //状态ID

    public SetStateMsg()
    {
        // Fixing this ID is what makes RouteMessageHelper treat the message as a state change.
        messageID = EFMessageID.MSG_RESERVED_SetState;
    }
}

//攻击消息
public class AttackMsg : EFMessage
{
    /// <summary>
    /// Defaults of 0 and ID_None apply when a message is built without these values.
    /// </summary>
    public WorseInt    damage = (WorseInt)0;            //伤害    
    public bool         ignoreArmor;        //是否忽略防御力，破防
    public EFObjectID   attackID = EFObjectID.ID_None;//攻击者id
    public WorseInt hitRate;
    public WorseInt crtDamage;
    public bool        isCrtical;//是否会心一击

    public AttackMsg()
    {
        messageID = EFMessageID.MSG_Attack;
        ignoreArmor = false;
    }
}

//消息：击退
public class ShockBackMsg : EFMessage
{
    public Vector3 shockCenter;
    public ShockBackMsg()
    {
        messageID = EFMessageID.MSG_ShockBack;
    }
}

/// <summary>
/// 移动脚本
/// </summary>
public class Mover : MonoBehaviour
{
    /// <summary>
    /// World units per second, passed to MoveTowards.
    /// </summary>
    private const float speed = 10;
    private List<Vector3> pathList;
    private  Vector3 start ;
    private Vector3 endPos;
    private Vector3 dir;
    /// <summary>
    /// Index of the current target point. The path is walked from its end toward index 0, and -1
    /// marks completion.
    /// </summary>
    private int count;

    private bool finished;
	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (finished)
        {
            return;
        }

        dir =(endPos - start).normalized;

        gameObject.transform.position = Vector3.MoveTowards(gameObject.transform.position, endPos, speed * Time.deltaTime);

        // Within 0.2 units the object snaps onto the point and aims for the next lower index;
        // stepping past index 0 stops all further updates.
        if (Vector3.Distance(gameObject.transform.position, endPos) < 0.2f)
        {
            gameObject.transform.position = endPos;
            start = endPos;
            count --;
            if(count == -1)
            {
                finished = true;
            }
            else
            {
                endPos = pathList[count];
            }
        }

	}
    /// <summary>
    /// 开始移
    /// </summary>
    public void Move()
    {
        // Uses path 0 from AStarPath; a null path leaves the earlier movement state untouched.
        pathList = AStarPath.instance.GetPath(0);

        if(pathList == null)
        {
            return;
        }
        finished = false;
        // With 3 points, the object is placed on point 2 and heads for point 1, then Update takes
        // it to point 0 and finishes. A single-point path only places it and finishes.
        count = pathList.Count;
        count --;
        start = pathList[count];
        gameObject.transform.position = start;
        count--;
        if(count == -1)
        {
            finished = true;
            return;
        }
        endPos = pathList[count];
        
    }


}
