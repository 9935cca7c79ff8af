/// <summary>
/// Tracks how many units remain for one object id and consumes them one at a time, counting the
/// units used.
/// </summary>
public class AUAgent
{
    public readonly WorseInt m_Id;
    public WorseInt m_Remain;
    public int m_Used;
    public uint m_Index;

    public AUAgent(EFObjectID id, WorseInt num)
    {
        m_Id = (WorseInt)(int)id;
        m_Remain = num;
        m_Index = 0x20000000;
    }

    public EFObjectID Id
    {
        get
        {
            return (EFObjectID)((int)m_Id);
        }
    }

    public bool IsEmpty
    {
        get
        {
            return (int)m_Remain <= 0;
        }
    }

    /// <summary>
    /// Returns -1 without changing anything when nothing remains; otherwise it decrements the
    /// remainder and returns the new value, so 3 remaining returns 2.
    /// </summary>
    internal int TryConsume()
    {
        int num = (int)this.m_Remain;
        if (num <= 0)
        {
            return -1;
        }
        this.m_Remain = (WorseInt)(--num);
        this.m_Used++;
        return num;
    }
}
