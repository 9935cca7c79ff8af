// 工人：平时待在小屋里，有建筑在建造或升级时过去干活，完成后回到小屋
public class Worker : NPC
{
	public Hut hut;

	// 藏在小屋里时对象隐藏，但仍保留在逻辑单元中，派出时继续更新
	public override int LogicState
	{
		get
		{
			return ((this != null) && (mCurState != EFStateID.STATE_Destroy)) ? 0 : 1;
		}
	}

	protected override EFBuilding ChooseTarget()
	{
		if (hut == null)
		{
			return null;
		}
		EFBuilding building = hut.upgradeBuilding;
		return building != null ? building : hut;
	}

	public override void StateWork()
	{
		if (mTarget != null && mTarget == hut)
		{
			// 回到小屋
			mCurState = EFStateID.STATE_Idle;
			target = null;
			gameObject.SetActive(false);
			return;
		}
		base.StateWork();
	}
}
