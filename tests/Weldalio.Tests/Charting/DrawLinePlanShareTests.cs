using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System;
using Weldalio.DataVisualization.Interface;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// A shared draw-line plan is filed under the futures variety the tool's plan share gives: the
    /// code's letters, a continuous contract under its variety, other markets under "all".
    /// </summary>
    public class DrawLinePlanShareTests
    {
        [Fact]
        public async Task PlansAreFiledUnderTheVarietyCode()
        {
            // The tool (DrawLineTool) hands out this internal class; its own members name WPF types,
            // which do not load under Mono, so the plan share is made as the tool makes it.
            var type = typeof(IDrawLinePlanShare).Assembly.GetType("Weldalio.DataVisualization.Component.DrawLineTool.DrawLinePlanShare");
            var share = (IDrawLinePlanShare)Activator.CreateInstance(type, nonPublic: true);

            Assert.Equal("rb", await share.GetVarityCodeAsync(new Security(Markets.ShangHaiFutures, "rb2410")));
            Assert.Equal("IF", await share.GetVarityCodeAsync(new Security(Markets.IndexFuture, "IFLX")));
            Assert.Equal("TF", await share.GetVarityCodeAsync(new Security(Markets.IndexFuture, "TFLX")));
            Assert.Equal("all", await share.GetVarityCodeAsync(new Security(Market.Parse("USHA"), "600000")));
        }
    }
}
