using System.Collections.Generic;
using System.Xml;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The overlaid securities of a chart are kept as an element inside the overlap document
    /// (OverlapManager sets a node's inner XML to the serialized OverlapInfo and reads it back).
    /// </summary>
    public class OverlapSettingsTests
    {
        [Fact]
        public void OverlaidSecuritiesSurviveTheDocumentButNotTheRuntimeList()
        {
            var saved = new OverlapInfo
            {
                OverlapedSecurities = new List<OverlapSecuritiy>
                {
                    new OverlapSecuritiy { Kind = OverlapKind.MarketIndex, SecurityString = "USHI.1A0001", SecurityName = "Index", LineHide = true },
                },
                ActuralOverlapedSecurities = new List<OverlapSecuritiy> { new OverlapSecuritiy { SecurityString = "USZA.300033" } },
            };
            var document = new XmlDocument();
            var node = document.AppendChild(document.CreateElement("Trend"));
            node.InnerXml = saved.Serialize();

            var read = node.Deserialize<OverlapInfo>();

            var security = Assert.Single(read.OverlapedSecurities);
            Assert.Equal(OverlapKind.MarketIndex, security.Kind);
            Assert.Equal("USHI.1A0001", security.SecurityString);
            Assert.True(security.LineHide);
            Assert.Empty(read.ActuralOverlapedSecurities);
            // A missing node (SelectSingleNode found nothing) leaves the caller's defaults.
            Assert.Null(((XmlNode)null).Deserialize<OverlapInfo>());
        }
    }
}
