/*
 * Defines a contract for authentication endpoint settings: callers supply candidate endpoints and
 * the chosen one, and subscribers receive a chosen endpoint with its ywlb number through an event.
 */
using System.Collections.Generic;
using Weldalio.Core;
using System.Net;
using Weldalio.Core.DataModel;
namespace Weldalio.Sdk.Abstractions
{
    public delegate void SaveAuthPointHandler(IPEndPoint endPoint, int ywlb);
    public interface IB2BAuthNetWorkSetting
    {
        int CurrentYwlbType { get; set; }

        //设备代理服务器认证网络的用户注册自己所需要的参数
        void SetChoosedAuthEndPoints(IPEndPoint endPoint);        

        void SetAuthEndPoints(IEnumerable<IPEndPoint> endPoints);

        event SpeedAuthPointHandler SpeedAuthPoint;
        event SaveAuthPointHandler SaveChoosedAuthPoint;
    }
}
