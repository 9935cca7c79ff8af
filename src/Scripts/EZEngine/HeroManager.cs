/*
 * Tracks a hero's HP and derives the whole seconds needed to heal fully.
 */
using UnityEngine;

/**
 * 英雄状态数据
 */
public class HeroState
{
	private WorseFloat _rp = 1.0f;
	public int curHp;
	public WorseInt totalHp = 0;
	
	public float recoverPercent
	{
		get{ return _rp; }
		set{ _rp = value; }
	}

	public bool isHealth
	{
		get{ return curHp == totalHp; }
	}
	
	//需要恢复的时间（S)
    public int recoverTime
    {
		get
		{
            int tmp = 0;
			if(curHp < 0)
			{
				curHp = 0;
			}
			tmp = totalHp - curHp;
            // The rate is the fraction of total HP regained per second: total 1000, current 400
            // and rate 0.1 give 600 / 100 = 6.
            int tmp2 = Mathf.CeilToInt(tmp / (recoverPercent * totalHp));

			return tmp2;
		}
	}
	
	public float ratio
	{
		get{ return (float)(curHp) / totalHp; }
	}
}
