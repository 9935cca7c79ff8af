/// <summary>
/// ILogicObject.LogicState的取值：Normal每帧更新，Destroyed从逻辑列表移除，ReadyToDestroy等待销毁期间不再更新
/// </summary>
public enum LogicObjectState
{
    Normal = 0,
    Destroyed = 1,
    ReadyToDestroy = 2,
}
