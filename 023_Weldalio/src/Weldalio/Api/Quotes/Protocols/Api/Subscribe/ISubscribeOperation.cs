using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Protocols;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe
{
    /// <summary>
    /// 该接口定义动态加载Subscribe类型时，一种通用的订阅服务器执行的方式， 该接口中的方法需要被集成于ISubscribe接口的订阅类调用
    /// </summary>
    public interface ISubscribeOperation
    {
        /// <summary>
        /// 创建一个该类
        /// </summary>
        /// <returns></returns>
        ISerializer CreateInstance();

        /// <summary>
        /// 请求实时行情 订阅行情变化的数据
        /// </summary>
        /// <param name="dataSession">实时行情链接Session</param>
        /// <param name="pushJobs">已经缓存的订阅任务</param>
        /// <param name="changedSubscription">需要修改的订阅信息</param>
        /// <param name="serverSubscribe">=serverSubscribe，如果不等于“null"表示代理服务器上的这次链接已经订阅过其中一部分的请求，需要比较取最小值请求
        /// </param>
        Task<DataSubscription> ChangeSubscribeToServer(IDataSession dataSession, List<DataPushJob> pushJobs, DataSubscription changedSubscription, DataSubscription serverSubscribe);

        /// <summary>
        /// 外部在获取数据后，发送给IsFilter，如果不需要解析数据，用IsFilter进行过滤
        /// </summary>
        /// <param name="subscribe">ISubscribe类型,可以用作反向调用外部的方法 如filter发生True可用subscribe直接调用方法获取一份和手机端一样的数据，反之也可</param>
        /// <param name="key">ISubscribeDataBase.ToDataPushKey()产生的key</param>
        /// <returns>True则继续走下面的ParseData方法，反之则直接抛弃</returns>
        bool IsFilter(ISubscribe subscribe, DataPushKey key);


        /// <summary>
        /// 解析数据
        /// 注意：此方法在高频内存分配的情况下需要优化，考虑用pool进行缓存
        /// </summary>
        /// <param name="pushJob">推送任务</param>
        /// <param name="sourceData">已推送的数据</param>
        /// <returns></returns>
        ISubscribeDataBase ParseData(DataPushJob pushJob, ISubscribeDataBase prePaseData, DataResponse sourceData);




    }
}
