using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Product.B2B
{
    /// <summary>
    /// The sign-in server's socket: sends the B2B sign-in's request and password block to an auth server address and
    /// gives back the server's whole reply, or times how long a server takes to take a connection (the network
    /// settings' speed test). Frames are plain: the request is the two texts, each written with its length
    /// (<see cref="BinaryWriter.Write(string)"/>, UTF-8); the reply is read to its end and read by
    /// <see cref="HcryptBentchsession"/>.
    /// </summary>
    internal static class HcryptEncryptSocket
    {
        /// <summary>The server's reply, or null where no server could be reached or none answered.</summary>
        public static async Task<byte[]> StartSendDataTask(IPEndPoint endPoint, string otherData, string password)
        {
            try
            {
                using (var client = new TcpClient(endPoint.AddressFamily))
                {
                    await client.ConnectAsync(endPoint.Address, endPoint.Port);
                    var stream = client.GetStream();
                    var request = new MemoryStream();
                    using (var writer = new BinaryWriter(request, Encoding.UTF8))
                    {
                        writer.Write(otherData ?? string.Empty);
                        writer.Write(password ?? string.Empty);
                    }
                    var bytes = request.ToArray();
                    await stream.WriteAsync(bytes, 0, bytes.Length);
                    var reply = new MemoryStream();
                    await stream.CopyToAsync(reply);
                    return reply.Length > 0 ? reply.ToArray() : null;
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is IOException || ex is ObjectDisposedException)
            {
                Logger.Warning($"sign-in request to {endPoint}: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// How long the server took to take a connection; <see cref="TimeSpan.MaxValue"/> where it took none within
        /// <paramref name="timeout"/>.
        /// </summary>
        public static async Task<TimeSpan> StartSpeedAsyncTask(IPEndPoint endPoint, TimeSpan timeout)
        {
            var client = new TcpClient(endPoint.AddressFamily);
            try
            {
                var watch = Stopwatch.StartNew();
                var connect = client.ConnectAsync(endPoint.Address, endPoint.Port);
                if (await Task.WhenAny(connect, Task.Delay(timeout)) != connect || connect.IsFaulted)
                {
                    _ = connect.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                    return TimeSpan.MaxValue;
                }
                return watch.Elapsed;
            }
            finally
            {
                client.Close();
            }
        }
    }
}
