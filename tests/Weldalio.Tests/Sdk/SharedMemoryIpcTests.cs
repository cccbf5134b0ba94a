using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Util.IPC;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// The shared-memory channel, run within one process (sender and receiver on the same buffer):
    /// a request longer than a node goes out in fragments and is joined again, and as this process
    /// is its own destination the request comes back as its reply; a message nobody waits for goes
    /// to the receiver's handler; a request to a process without a sender times out.
    /// </summary>
    public class SharedMemoryIpcTests
    {
        [Fact]
        public async Task MessagesAreFragmentedJoinedAndMatchedToTheirRequests()
        {
            int pid = Process.GetCurrentProcess().Id;
            var handled = new BlockingCollection<MsgContent>();
            SharedMemoryIPCChannel.CreateSender(pid, pid);
            SharedMemoryIPCChannel.CreateReceiver(pid, pid, message => { handled.Add(message); return Task.CompletedTask; });
            try
            {
                var body = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();
                var request = new IPCDataRequest { DstID = pid, DataType = IPCDataType.RpcReq, Content = body, TimeOut = 5000 };
                var reply = await SharedMemoryIPCChannel.IPCRequestAsync(request);
                Assert.False(reply.IsTimeOutResponse);
                Assert.Same(request, reply.Request);
                Assert.Equal(body, reply.Body.ToArray());

                SharedMemoryIPCChannel.IPCPost(new IPCDataRequest { DstID = pid, DataType = IPCDataType.Callback, Content = new byte[] { 1, 2, 3 } });
                Assert.True(handled.TryTake(out var pushed, 5000));
                Assert.Equal((int)IPCDataType.Callback, pushed.Header.DataType);
                Assert.Equal(new byte[] { 1, 2, 3 }, pushed.Body.ToArray());

                var lost = SharedMemoryIPCChannel.IPCRequest(new IPCDataRequest { DstID = pid + 1, Content = body, TimeOut = 100 });
                Assert.True(lost.IsTimeOutResponse);
            }
            finally
            {
                SharedMemoryIPCChannel.ReleaseConnection(pid, pid);
            }
        }
    }
}
