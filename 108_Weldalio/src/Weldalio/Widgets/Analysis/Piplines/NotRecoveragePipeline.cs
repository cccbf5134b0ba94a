/*
 * Pipeline step that stops processing when the first aggregated reply is bad. It marks the request
 * as Failed and does not call the next step; any other data passes straight through.
 */
using Weldalio.Context;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;
using GalvoLin.Charting;
using System.Linq;

namespace Weldalio.Widgets.Analysis.Piplines
{
    /// <summary>
    /// 断线时，请求中的超时/取消
    /// </summary>
    public class NotRecoveragePipeline : Pipeline
    {
        public override void Clear()
        {
            
        }

        public override async Task PipeAsync(ChartContext context, PipelineDelegate next)
        {
            if(context.Data is AggrateReplyData aggrate)
            {
                // 有坏请求则将请求状态设置为Fail
                if(aggrate.TotalData?.FirstOrDefault()?.Value?.IsBad == true)
                {
                    // Returning without calling next skips every later step for this data.
                    context.RequestResult = RequestResult.Failed;
                    return;
                }
            }
            await next(context);
        }
    }
}
