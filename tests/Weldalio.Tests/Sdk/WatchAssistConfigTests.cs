using System.Xml.Linq;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// A watch-assistant condition's value kept as text beside its type name
    /// (WatchAssistControl over DynamicParameterBase).
    /// </summary>
    public class WatchAssistConfigTests
    {
        private static XElement Control(string value, string type, string decimals) =>
            XElement.Parse($"<WatchAssistControl Identity=\"rise\" Name=\"涨幅\" Id=\"1\" Compare=\"&gt;=\" Value=\"{value}\" ValueType=\"{type}\" " +
                           $"MinValue=\"0\" MaxValue=\"10\" StepNumber=\"1\" Type=\"Number\" Unit=\"%\" Flag=\"0\" Decimal=\"{decimals}\" />");

        [Fact]
        public void ValueIsReadAsItsTypeAndWrittenBackTheSame()
        {
            var control = new WatchAssistControl();
            control.ImportConfig(Control("2.5", "double", "2"));

            Assert.Equal(2.5, (double)control.Value);
            Assert.Equal(10.0, (double)control.MaxValue);
            Assert.Equal(2, control.Decimal);

            var again = new WatchAssistControl();
            again.ImportConfig(control.ExportConfig());
            Assert.Equal(2.5, (double)again.Value);
            Assert.Equal("2.5", control.ExportConfig().Attribute("Value").Value);
        }

        [Fact]
        public void TypeNamesAreReadWithoutCaseAndUnknownOnesKeepTheText()
        {
            var control = new WatchAssistControl();
            control.ImportConfig(Control("7", "INT", "0"));
            Assert.IsType<int>(control.Value);

            control.ImportConfig(Control("abc", "STRING", "0"));
            Assert.Equal("abc", (string)control.Value);
        }
    }
}
