using System;
using System.IO;
using System.IO.Pipes;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.ModuleModel.LumiPrimary;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    // The pipe's socket work under Mono slows the timed socket tests that run beside it.
    [CollectionDefinition("PipeServiceHost", DisableParallelization = true)]
    public class PipeServiceHostCollection { }

    [Collection("PipeServiceHost")]
    public class PipeServiceHostTests
    {
        [Fact]
        public async Task NotificationsReachTheConnectedClientAsLengthPrefixedJsonFrames()
        {
            var host = PipeServiceHost.Instance;
            Assert.False(await host.SendMessageAsync("notify", "McpConfig", new { enabled = true }));

            var connected = new TaskCompletionSource<bool>();
            host.OnConnectionChanged += () => { if (host.IsConnected) connected.TrySetResult(true); };
            host.Start("weldalio" + Guid.NewGuid().ToString("N"));

            using var client = new NamedPipeClientStream(".", host.PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            client.Connect(5000);
            Assert.Same(connected.Task, await Task.WhenAny(connected.Task, Task.Delay(5000)));

            Assert.True(await host.SendMessageAsync("notify", "McpConfig", new { enabled = true, port = 8080 }));
            Assert.True(await host.SendMessageAsync("notify", "RuntimeSnapshot", "{\"page\":\"quote\"}"));

            using var first = JsonDocument.Parse(PipeServiceHost.ReadFrame(client));
            Assert.Equal("notify", first.RootElement.GetProperty("type").GetString());
            Assert.Equal("McpConfig", first.RootElement.GetProperty("name").GetString());
            Assert.Equal(8080, first.RootElement.GetProperty("data").GetProperty("port").GetInt32());
            using var second = JsonDocument.Parse(PipeServiceHost.ReadFrame(client));
            Assert.Equal("quote", second.RootElement.GetProperty("data").GetProperty("page").GetString());

            // A length over the 1 MiB limit, or a stream cut short, ends the reading.
            var oversize = new MemoryStream(BitConverter.GetBytes(PipeServiceHost.MaxFrameBytes + 1));
            Assert.Null(PipeServiceHost.ReadFrame(oversize));
            Assert.Null(PipeServiceHost.ReadFrame(new MemoryStream(new byte[] { 5, 0, 0, 0, 1 })));
            host.Dispose();
        }

        [Fact]
        public async Task APageVisitIsCommittedOnTheNavigationStateTheShellLastGave()
        {
            var host = PipeServiceHost.Instance;
            var connected = new TaskCompletionSource<bool>();
            host.OnConnectionChanged += () => { if (host.IsConnected) connected.TrySetResult(true); };
            host.Start("weldalio" + Guid.NewGuid().ToString("N"));
            using var client = new NamedPipeClientStream(".", host.PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            client.Connect(5000);
            await Task.WhenAny(connected.Task, Task.Delay(5000));
            try
            {
                var visit = new NativeTarget { PrimaryPageId = "QuotationPage", SecondaryPageId = "HkPage" };
                if (host.NavigationState == null)
                {
                    Assert.False(await host.CommitNavigationTargetAsync(visit, "visit", null));
                }

                // other frames and broken ones leave the state alone
                await host.WriteFrameAsync(client, "not json");
                await host.WriteFrameAsync(client, "{\"type\":\"notify\",\"name\":\"McpConfig\",\"data\":{\"generation\":\"x\"}}");
                await host.WriteFrameAsync(client, "{\"type\":\"notify\",\"name\":\"NavigationState\",\"data\":{\"generation\":\"g7\",\"revision\":3}}");
                for (int i = 0; i < 100 && host.NavigationState?.Generation != "g7"; i++)
                    await Task.Delay(50);
                Assert.Equal(3, host.NavigationState.Revision);

                Assert.True(await host.CommitNavigationTargetAsync(visit, "visit", "r1"));
                using var sent = JsonDocument.Parse(PipeServiceHost.ReadFrame(client));
                Assert.Equal("NavigationSnapshot", sent.RootElement.GetProperty("name").GetString());
                var data = sent.RootElement.GetProperty("data");
                Assert.Equal("g7", data.GetProperty("generation").GetString());
                Assert.Equal(3, data.GetProperty("revision").GetInt32());
                Assert.Equal("visit", data.GetProperty("cause").GetString());
                Assert.Equal("HkPage", data.GetProperty("target").GetProperty("secondaryPageId").GetString());
            }
            finally
            {
                host.Dispose();
            }
        }

        [Fact]
        public async Task AnMcpCallOnThePipeRunsTheToolAndIsAnsweredThere()
        {
            var host = PipeServiceHost.Instance;
            var connected = new TaskCompletionSource<bool>();
            host.OnConnectionChanged += () => { if (host.IsConnected) connected.TrySetResult(true); };
            host.Start("weldalio" + Guid.NewGuid().ToString("N"));
            using var client = new NamedPipeClientStream(".", host.PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            client.Connect(5000);
            await Task.WhenAny(connected.Task, Task.Delay(5000));
            try
            {
                // The call-auction tool refuses a call without a security before it asks for data.
                await host.WriteFrameAsync(client, "{\"type\":\"McpCall\",\"requestId\":\"r1\",\"toolName\":\"queryCallAuction\",\"parameters\":{\"market\":\"USHA\"}}");
                await host.WriteFrameAsync(client, "{\"type\":\"McpCall\",\"requestId\":\"r2\",\"toolName\":\"noSuchTool\",\"parameters\":{}}");

                var replies = new[] { JsonDocument.Parse(PipeServiceHost.ReadFrame(client)), JsonDocument.Parse(PipeServiceHost.ReadFrame(client)) };
                var known = Array.Find(replies, reply => reply.RootElement.GetProperty("requestId").GetString() == "r1").RootElement;
                var unknown = Array.Find(replies, reply => reply.RootElement.GetProperty("requestId").GetString() == "r2").RootElement;
                Assert.Equal("McpCallResult", known.GetProperty("type").GetString());
                Assert.False(known.GetProperty("data").GetProperty("success").GetBoolean());
                Assert.Contains("code", known.GetProperty("data").GetRawText());
                Assert.Equal("noSuchTool", unknown.GetProperty("data").GetProperty("toolName").GetString());
                Assert.Contains("不支持该工具", unknown.GetProperty("data").GetProperty("error").GetString());
            }
            finally
            {
                host.Dispose();
            }
        }
    }
}
