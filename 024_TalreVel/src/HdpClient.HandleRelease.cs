using System.Runtime.InteropServices;

namespace TalreVel
{
    public partial class HdpClient
    {
        // The release half of the two unmanaged-copy handles: the copy is freed when the call that
        // used it returns.
        private sealed partial class HdpStringHandle
        {
            public void Dispose()
            {
                if (Ptr != 0)
                    Marshal.FreeHGlobal(Ptr);
            }
        }

        private sealed partial class HdpByteHandle
        {
            public void Dispose()
            {
                if (Ptr != 0)
                    Marshal.FreeHGlobal(Ptr);
            }
        }
    }
}
