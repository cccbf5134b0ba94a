using System;

namespace Weldalio.Util
{
    /// <summary>
    /// One shared instance of T per process, created on first use. T may keep its constructor
    /// private or protected so that nothing else creates one.
    /// </summary>
    public class Singleton<T> where T : class
    {
        private static readonly Lazy<T> _instance =
            new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

        public static T GetInstance()
        {
            return _instance.Value;
        }

        public static T getInstance()
        {
            return _instance.Value;
        }
    }
}
