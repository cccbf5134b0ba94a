/*
 * Holds one TCP connection that sends request packs and reads response packs in a background loop.
 * ConnectAsync must run first: it opens the socket, raises Connected, and then starts the read
 * loop without awaiting it, keeping the running task in ReceivingTask. Each pass of the loop reads
 * a fixed-size head into a new ResponsePack, takes the body length from that head, and then reads
 * exactly that many body bytes into the same buffer. Full packs are passed to PackReceived, but
 * four-byte bodies are dropped. The send methods write to the same stream, and StopConnect closes
 * it, which ends the loop.
 */
using Weldalio.Sdk;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Weldalio.New.Internals
{
    /*
    * 最底层不可见部分
    * 做一些内部传输。包括一次读取，发送等。 
    */


    public class PackClient
    {
        /// <summary>
        /// The receive buffer is set to 1 MiB (1024 * 1024 bytes) so that large responses can queue
        /// in the socket while the loop is busy with earlier packs.
        /// </summary>
        private TcpClient tcp_client = new TcpClient() { ReceiveBufferSize = (1024 * 1024 )};
        internal Task ReceivingTask;



        // 连接之后，启动异步收包
        public async Task ConnectAsync(string host, int port)
        {
            // This call blocks until the connection is made. As a result, the method does all of
            // its work before it returns its task, and a connect failure is thrown from here.
            tcp_client.Connect(host, port);

            // 发出连接事件
            Connected?.Invoke(new ConnectedEventArgs() {  });
            // The loop is started but not awaited, so ConnectAsync returns straight away. A caller
            // that needs to know when reading stops has to watch ReceivingTask.
            ReceivingTask = StartReadLoopAsync();
        }

        // 停止监控
        public void StopConnect()
        {
            tcp_client.Close();
        }

        /// <summary>
        /// The loop ends with no log when the peer closes the connection, which shows up as a read
        /// of 0 bytes. It ends with a log when a body length is out of range or when any read
        /// throws an exception.
        /// </summary>
        private async Task StartReadLoopAsync()
        {
            try
            {
                var network_stream = tcp_client.GetStream();

                // 异步读取循环
                while (true)
                {
                    // 申请用于复制包的缓存
                    ResponsePack response_pack = new ResponsePack();

                    // 直接读head字节的数据 ,会阻塞在下面这一行
                    int head_recv_length = await network_stream.ReadAsync(response_pack.FullBytes, 0, response_pack.HeadSize);
                    // A read of 0 bytes at the start of a head means the peer closed the
                    // connection, so the loop ends.
                    if (head_recv_length == 0)
                    {
                        // 连接已关闭
                        break;
                    }
                    // A read can return fewer bytes than were asked for. For example, if HeadSize
                    // were 16 and the first read returned 10, the next read would ask for 6 bytes
                    // at offset 10.
                    while (head_recv_length < response_pack.HeadSize)
                    {
                        int head_more = await network_stream.ReadAsync(response_pack.FullBytes, head_recv_length, response_pack.HeadSize - head_recv_length);
                        if (head_more == 0)
                        {
                            // 连接已关闭
                            return;
                        }
                        head_recv_length += head_more;
                    }
                    response_pack.HeadReceivedTime = DateTime.Now;
                    _TotalReceived += head_recv_length;

                    // BodySize is worked out from the head bytes that were just read, so it is
                    // only valid once the whole head has arrived.
                    int expectd_rsp_body_size = response_pack.BodySize;

                    // 这个消息体解析错误。
                    if (expectd_rsp_body_size == 0)
                    {
                        // After a zero length the loop goes straight back to reading a head, so
                        // the next bytes on the stream are taken as the start of a new head.
                        Logger.Warning(string.Format(" Received Bad body. {0}", expectd_rsp_body_size), true);
                        continue;
                    }

                    response_pack.BodySize = expectd_rsp_body_size;

                    // The body has to fit in FullBytes after BodyStartIndex, or the reads below
                    // would write past the end of the buffer. A length that does not fit stops the
                    // loop, because the stream can no longer be split into packs correctly.
                    if (expectd_rsp_body_size < 0 || expectd_rsp_body_size > response_pack.FullBytes.Length - response_pack.BodyStartIndex)
                    {
                        Logger.Warning(string.Format(" Received Bad body. {0}", expectd_rsp_body_size), true);
                        break;
                    }

                    // Four-byte bodies are read in full, counted and dropped without raising
                    // PackReceived.
                    if (expectd_rsp_body_size == 4)
                    {
                        int body_recv_length = 0;
                        while (body_recv_length < expectd_rsp_body_size)
                        {
                            int body_more = await network_stream.ReadAsync(response_pack.FullBytes, response_pack.BodyStartIndex + body_recv_length, expectd_rsp_body_size - body_recv_length);
                            if (body_more == 0)
                            {
                                // 连接已关闭
                                return;
                            }
                            body_recv_length += body_more;
                        }
                        _TotalReceived += body_recv_length;
                        continue;
                    }
                    else
                    {
                        Logger.Ok("\nHead Responsed.");
                        // The body is read in pieces until recvied_total reaches the length given
                        // in the head. Each piece is placed at BodyStartIndex plus the number of
                        // bytes already received.
                        int recvied_total = 0;
                        while (recvied_total != expectd_rsp_body_size)
                        {
                            int startindex = response_pack.BodyStartIndex + recvied_total;
                            int lenth = expectd_rsp_body_size - recvied_total;
                            int rtot = recvied_total;
                            int read_this_pair = await network_stream.ReadAsync(response_pack.FullBytes, startindex, lenth);
                            if (read_this_pair == 0)
                            {
                                // 连接已关闭
                                return;
                            }
                            recvied_total = rtot + read_this_pair;
                            _TotalReceived += read_this_pair;
                        }

                        // The time is recorded only after the last body byte has arrived, so it
                        // follows HeadReceivedTime on the same pack.
                        response_pack.BodyReceivedTime = DateTime.Now;
                        Logger.Ok("\nBody Responsed.");
                        //// 发出事件。
                        PackReceivedEventArgs e = new PackReceivedEventArgs()
                        {
                            RspPack = response_pack,
                        };

                        // If a handler throws, the message is logged and the loop goes on to the
                        // next pack, so one bad handler does not stop the reading.
                        try
                        {
                            PackReceived?.Invoke(e);
                        }
                        catch (Exception err)
                        {
                            Weldalio.Common.RuntimeMonitor.Current.OutPutLogger( "解析包时，发生了意外" + err.Message);
                        }
                    }
                   
                    // 这样就会在下一轮循环中读取下一个Pack
                }
            }
            catch (Exception)
            {
                // This catches failures from any read, including the one raised when StopConnect
                // closes the socket in the middle of a read. It logs the failure and ends the
                // loop.
                Weldalio.Common.RuntimeMonitor.Current.OutPutLogger("TCP startloop 崩啦");
            }
        }








        // 收到Pack事件。把readloop中读到的所有包全转发出来。
        // 这样就可以叫remotor利用rsp识别。
        // 不知道发给了哪个维度。所以才需要转发出来。
        internal delegate void PackReceivedEventHandler(PackReceivedEventArgs e);
        /// <summary>
        /// Each handler gets a separate ResponsePack, because the loop creates a new pack and
        /// buffer for every head it reads.
        /// </summary>
        internal event PackReceivedEventHandler PackReceived;


        internal class PackReceivedEventArgs
        {
            internal ResponsePack RspPack;
        }





        internal delegate void ConnectedEventHandler(ConnectedEventArgs e);
        internal event ConnectedEventHandler Connected;

        internal class ConnectedEventArgs
        {

        }

        /// <summary>
        /// Counts every head and body byte that has been read, including the bytes of dropped
        /// four-byte bodies.
        /// </summary>
        private long _TotalReceived = 0;
        private long TotalReceived
        {
            get { return _TotalReceived; }
        }

        // v4.5 的API
        // 向服务器发一个包，然后返回一个Task
        internal async Task SendReqPackAsync(RequestPack req_pack)
        {
           // SentTime is set only after the write has finished, and it is left unset if the write
           // throws.
           await tcp_client.GetStream().WriteAsync(req_pack.FullBytes, 0, req_pack.FullBytes.Length);
            req_pack.SentTime = DateTime.Now;
            Weldalio.Common.RuntimeMonitor.Current.OutPutLogger("send a pack");
            

        }

        // v4.5 的API
        // 向服务器发一个包，然后返回一个Task
        internal async Task SendReqPackAsync(byte[] req_pack)
        {
            // The raw bytes are written as they are, and unlike the RequestPack overload, no send
            // time is recorded.
            await tcp_client.GetStream().WriteAsync(req_pack, 0, req_pack.Length);
            Weldalio.Common.RuntimeMonitor.Current.OutPutLogger("send a pack");

        }
    }
}
