/// <summary>
/// 普通类的单例，首次访问时创建
/// </summary>
public class Singleton<T> where T : class, new()
{
	protected static T _inst;

	public static T Instance
	{
		get
		{
			if (_inst == null)
			{
				_inst = new T();
			}
			return _inst;
		}
	}
}
