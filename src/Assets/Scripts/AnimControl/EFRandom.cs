// 可复现的随机数序列（线性同余），战斗回放时按相同种子得到相同结果
public class EFRandom
{
	uint mState;

	public EFRandom(int seed)
	{
		mState = (uint)seed;
	}

	uint Next()
	{
		mState = mState * 1664525u + 1013904223u;
		return mState >> 8;		// 24 位有效
	}

	// [0, 1)
	public float value
	{
		get { return Next() / 16777216f; }
	}

	// 百分比掷点 [1, 100]
	public int Rand()
	{
		return Rand(1, 100);
	}

	// [0, max)
	public int Rand(int max)
	{
		return max <= 0 ? 0 : (int)(Next() % (uint)max);
	}

	// [min, max]
	public int Rand(int min, int max)
	{
		return max <= min ? min : min + (int)(Next() % (uint)(max - min + 1));
	}
}
