/// <summary>
/// Creates one T lazily, through a nested class whose static field is set on first Get.
/// </summary>
public class Singleton<T> where T : new()
{
    private class SingletonCreator
    {
        internal static readonly T instance = new T();
    }

    public static T Get()
    {
        return SingletonCreator.instance;
    }
}
