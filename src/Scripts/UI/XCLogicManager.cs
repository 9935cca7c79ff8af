// 逻辑管理：兵营等军队相关建筑由家园场景管理
public class XCLogicManager
{
	static XCLogicManager sInstance;

	public static XCLogicManager instance
	{
		get
		{
			if (sInstance == null)
				sInstance = new XCLogicManager();
			return sInstance;
		}
	}

	public XCBuildSceneManager mArmyManager
	{
		get { return EFCamera.instance.buildSceneManager; }
	}
}
