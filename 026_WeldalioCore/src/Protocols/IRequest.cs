/*
 * Minimal contract for something that can be sent: an instance ID, parameters, binary encoding and
 * a status record.
 */
using System.Collections.Generic;


namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// SendAsync 定义的接口，用 async 发送数据
    /// </summary>
    public interface IRequest
    {
        int InstanceID { get; set; }

        IDictionary<string, string> Parameters { get; }

        BinaryPack ToBinaryPack();

        RequestStatus Status { get; }
    }
}
