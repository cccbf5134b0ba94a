
/*
 * Holds a shared HasChecked flag, false until set, on the instance that Instance() creates on its
 * first call and returns on every later call.
 */
namespace Weldalio.DataVisualization.Component
{
    public class KXYDStateInstance
    {
        private static KXYDStateInstance instance;
        public static KXYDStateInstance Instance()
        {
            if (instance == null)
            {
                instance = new KXYDStateInstance();
            }
            return instance;
        }
        public KXYDStateInstance() { }

        public bool HasChecked { get; set; } = false;
    }
}
