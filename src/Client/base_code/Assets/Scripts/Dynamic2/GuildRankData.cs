using UnityEngine;

public class UnionRankData 
{
	/// /// <summary>
	/// 帝国旗帜.
	/// /// </summary>
	public int unionFlag;
	/// /// <summary>
	/// 帝国等级.
	/// /// </summary>
	public int unionLevel;
	/// /// <summary>
	/// 帝国名字.
	/// /// </summary>
	public string unionName;
	/// /// <summary>
	/// 帝国ID.
	/// /// </summary>
	public string unionID;
	/// /// <summary>
	/// 帝国首领.
	/// /// </summary>
	public string bossName;
	/// /// <summary>
	/// 帝国分数.
	/// /// </summary>
	public int unionScore;
	/// /// <summary>
	/// 帝国服务器.
	/// /// </summary>
	public int serverIndex;
	
 
}
