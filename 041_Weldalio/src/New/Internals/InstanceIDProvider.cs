using System;
using System.Threading;

namespace Weldalio.New.Internals
{
    /// <summary>
    /// 生成一个新的 InstanceID
    /// </summary>
    public static class InstanceIDProvider
    {
        /// <summary>
        /// Starts at zero, so the first GetNext returns 1; Current returns the last id issued.
        /// </summary>
        static int instance_id = 0;

        public static UInt32 Current()
        {
            return (uint)instance_id;
        }

        public static void Reset()
        {
            Interlocked.Exchange(ref instance_id, 0);
        }

        public static UInt32 ConstAuthID()
        {
            return UInt32.MaxValue;
        }

        /// <summary>
        /// ConstAuthID as the int instance ID that the pack layouts give an auth pack.
        /// </summary>
        public static int ConstantAuthPackInstanceID => unchecked((int)ConstAuthID());

        /// <summary>
        /// Interlocked keeps ids unique across threads; past int.MaxValue the cast yields values
        /// above 2^31.
        /// </summary>
        public static UInt32 GetNext()
        {
            return (uint)Interlocked.Increment(ref instance_id);
        }
    }
}
