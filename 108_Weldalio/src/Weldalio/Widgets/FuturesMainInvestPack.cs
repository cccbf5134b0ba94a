/*
 * Fetches the rise/fall overview by HTTP GET and turns it into a reply keyed by range section. The
 * reply starts as the pack's bad-reply object and is marked successful only after the payload has
 * been parsed and mapped. The chart reads it from the pipeline context, so OnDataGot does nothing.
 */
using IDatetimeSettable = Weldalio.Widgets.SeriesPacks.IDatetimeSettable;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GalvoLin;
using GalvoLin.Abstractions;
using GalvoLin.Charting;
using Weldalio.Util;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 主力资金涨跌统计包
    /// </summary>
    internal class FuturesMainInvestPack : SeriesPackBase, ISeriesRequestable, IDatetimeSettable
    {
        public DateTime Datetime { get; set; }
        public override SeriesReplyData BadReplyData => this.MakeBadReplyData<SingleReplyData<FuturesMainRiseFallType>>();

        public FuturesMainInvestPack(params SeriesVisual[] series) : base(series)
        {
        }

        /// <inheritdoc />
        public async Task<SeriesReplyData> DoRequest(CancellationToken token)
        {
            // The request is not given the token. Cancellation is checked only after the response
            // text arrives.
            string responseText = await HttpHelper.HttpGetStringAsync(HttpManager.GetReplaceUrl(UrlType.MainRiseFallOverViewUrl));
            var result = this.BadReplyData as SingleReplyData<FuturesMainRiseFallType>;
            if (token.IsCancellationRequested)
            {
                return result;
            }

            if (!string.IsNullOrEmpty(responseText))
            {
                var mainRiseFallOver = JsonParser.Instanse.DeserializeToStr<UrlRequestBaseModel>(responseText);

                // A missing envelope, a nonzero code or a null data field returns the reply still
                // marked as bad.
                if (mainRiseFallOver == null || mainRiseFallOver.code != 0 || mainRiseFallOver.data == null)
                {
                    return result;
                }
                // The data field is deserialized from its string form into the section counts.
                var mainTradeHold = JsonParser.Instanse.DeserializeToStr<MainRiseFallOverViewModel>(mainRiseFallOver.data.ToString());

                // Ten entries are filled: eight range sections plus the two limit counts, which
                // the chart later moves into its header.
                result.Data = new Dictionary<FuturesMainRiseFallType, double>()
                {
                    { FuturesMainRiseFallType.OverFallSection, mainTradeHold.fall_limit},
                    { FuturesMainRiseFallType.FourthFallSection, mainTradeHold.fall_section_up},
                    { FuturesMainRiseFallType.ThirdFallSection, mainTradeHold.fall_section_three},
                    { FuturesMainRiseFallType.SecondFallSection, mainTradeHold.fall_section_two},
                    { FuturesMainRiseFallType.FirstFallSection, mainTradeHold.fall_section_one},
                    { FuturesMainRiseFallType.FirstRiseSection, mainTradeHold.rise_section_one},
                    { FuturesMainRiseFallType.SecondRiseSection, mainTradeHold.rise_section_two},
                    { FuturesMainRiseFallType.ThirdRiseSection, mainTradeHold.rise_section_three},
                    { FuturesMainRiseFallType.FourthRiseSection, mainTradeHold.rise_section_up},
                    { FuturesMainRiseFallType.OverRiseSection, mainTradeHold.rise_limit},
                };
                // Success is set only on this path. An empty response also returns the bad reply.
                result.Success = true;
            }
            return result;
        }

        /// <inheritdoc />
        public override async Task OnDataGot(ChartContext context, SeriesReplyData result)
        {
            await Task.FromResult(0);
        }
    }
}
