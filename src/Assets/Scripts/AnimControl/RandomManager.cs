using System.Collections.Generic;

// 按种子管理随机序列：公共序列与每个单位各自的序列
public class RandomManager
{
	static RandomManager sInstance;

	int mSeed;
	EFRandom mShared;
	readonly Dictionary<int, EFRandom> mUnits = new Dictionary<int, EFRandom>();

	public static RandomManager instance
	{
		get
		{
			if (sInstance == null)
				sInstance = new RandomManager();
			return sInstance;
		}
	}

	RandomManager()
	{
		Reset();
	}

	// 设置种子并重置所有序列
	public int seed
	{
		get { return mSeed; }
		set
		{
			mSeed = value;
			Reset();
		}
	}

	public void Reset()
	{
		mUnits.Clear();
		mShared = new EFRandom(mSeed);
	}

	public EFRandom Get()
	{
		return mShared;
	}

	public EFRandom Get(int uid)
	{
		EFRandom random;
		if (!mUnits.TryGetValue(uid, out random))
		{
			random = new EFRandom(mSeed ^ (uid * 7919 + 1));
			mUnits.Add(uid, random);
		}
		return random;
	}
}
