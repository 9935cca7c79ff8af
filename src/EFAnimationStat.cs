using UnityEngine;

[System.Serializable]
public class AnimationStat {
    public string Idle;         //待机动作
    public string Walk;         //移动动作
    public string Attack1;      //攻击动作一
    public string Attack2;      //攻击动作二
    public string StandBy;      //欢呼动作

	public int IdleFrameRate = 8;		//Idle帧率
	public int WalkFrameRate = 8;		//Walk帧率
	public int Attack1FrameRate = 8;	//Attack1帧率
	public int Attack2FrameRate = 8;	//Attack2帧率
	public int StandByFrameRate = 8;	//StandBy帧率
}
