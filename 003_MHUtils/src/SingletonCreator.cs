namespace MHUtils
{
/// <summary>
/// Singleton of a plain (non-component) class: the first call to Instance creates it.
/// </summary>
public class SingletonCreator<T> where T : class, new()
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new T();
			}
			return instance;
		}
	}
}
}
