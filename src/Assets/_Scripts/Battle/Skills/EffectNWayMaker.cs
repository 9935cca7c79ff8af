using UnityEngine;

/// <summary>
/// N方向发射：以施法者朝向为中心，把count个技能弹体按固定夹角扇形发射
/// </summary>
public class EffectNWayMaker : MonoBehaviour
{
	public SkillUpdater wayPrefab;
	public float wayAngle = 15f;	// 相邻弹体的夹角

	public void CreateWayMotion(Hero hero, EFSkill skill, Vector3 position, Vector3 eulerAngles, int count)
	{
		XCSceneManager sceneMgr = EFCamera.instance.activeSceneManager;
		float start = eulerAngles.y - wayAngle * (count - 1) * 0.5f;
		for (int i = 0; i < count; i++)
		{
			Quaternion rotation = Quaternion.Euler(0f, start + wayAngle * i, 0f);
			SkillUpdater way = Instantiate(wayPrefab, position, rotation) as SkillUpdater;
			way.Init(hero, skill);
			sceneMgr.AddLogicObject(way);
		}
	}
}
