/*
 * Entry point that hands control to FutureProApplication.RunInstance on a single-threaded COM
 * apartment thread.
 */
using Product.FuturePro;

namespace Weldalio
{
    internal class Program
    {
        [System.STAThread]
        public static void Main()
        {
            FutureProApplication.RunInstance();
        }
    }
}
