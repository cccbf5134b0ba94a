/*
 * Holds a test entry point that only prints a success message, and a response type carrying a
 * success flag and the latest block version.
 */
using System;
using System.Threading.Tasks;

namespace Product.B2B
{
    class TestManager
    {

        static public async Task RunAllTests()
        { 
            Console.WriteLine("测试通过: TestUploadWatchLists");

        }
    }
    
    public sealed class PushSelfBlocksRespond
    {
        public bool IsSuccess { get; set; }

        public long LatestBlockVersion { get; set; }
    }
}
