using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>
    /// A watch-assistant condition's value kept as text beside its type name
    /// (WatchAssistControl over DynamicParameterBase), the merge of the shipped and user
    /// settings, and the equality of alerts.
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

        [Fact]
        public void EntriesOnlyTheUserSettingsHoldAreMergedAndSavedBack()
        {
            var defaults = XElement.Parse(
                "<WatchAssistsConfig><WatchAssistItems Identity=\"g\" Name=\"G\">" +
                "<WatchAssistItemParent Identity=\"p1\" Name=\"P1\" IsChecked=\"true\" IsHalf=\"false\">" +
                "<WatchAssistItem Identity=\"i1\" Name=\"I1\" Id=\"1\" IsChecked=\"true\">" +
                "<WatchAssistItemControlsTitle Identity=\"t1\" Name=\"T1\" Title=\"T\" />" +
                "</WatchAssistItem></WatchAssistItemParent></WatchAssistItems></WatchAssistsConfig>");
            var user = XElement.Parse(
                "<WatchAssistsConfig><WatchAssistItems Identity=\"g\" Name=\"G\">" +
                "<WatchAssistItemParent Identity=\"p1\" Name=\"P1\" IsChecked=\"false\" IsHalf=\"false\">" +
                "<WatchAssistItem Identity=\"i1\" Name=\"I1\" Id=\"1\" IsChecked=\"true\">" +
                "<WatchAssistItemControlsTitle Identity=\"t1\" Name=\"T1\" Title=\"T\">" + Control("3", "int", "0") +
                "</WatchAssistItemControlsTitle></WatchAssistItem>" +
                "<WatchAssistItem Identity=\"i2\" Name=\"I2\" Id=\"2\" IsChecked=\"false\" /></WatchAssistItemParent>" +
                "<WatchAssistItemParent Identity=\"p2\" Name=\"P2\" IsChecked=\"true\" IsHalf=\"false\" /></WatchAssistItems>" +
                "<WatchAssistItems Identity=\"g2\" Name=\"G2\" /></WatchAssistsConfig>");

            var config = new WatchAssistsConfig();
            config.ImportMergedConfig(defaults, user);

            Assert.Equal(new[] { "g", "g2" }, config.WatchAssistItemes.Select(g => g.Identity));
            var parents = config.WatchAssistItemes[0].ItemParent;
            Assert.Equal(new[] { "p1", "p2" }, parents.Select(p => p.Identity));
            Assert.Equal(new[] { "i1", "i2" }, parents[0].WatchAssistItems.Select(i => i.Identity));
            Assert.Equal(3, (int)parents[0].WatchAssistItems[0].ControlsTitle[0].WatchAssistControls.Single().Value);

            // An item read without a description is written back without one.
            var saved = config.ExportConfig().Descendants("WatchAssistItem").ToList();
            Assert.Equal(new[] { "i1", "i2" }, saved.Select(i => i.Attribute("Identity").Value));
            Assert.Empty(saved[1].Elements("WatchAssistItemDescription"));
        }

        [Fact]
        public void AlertsThatCountAsEqualHashAlike()
        {
            var security = new Security("USHA600000");
            var first = new WatchAssistItemData { ID = "1", Security = security, Number = 2, TimeStamp = 1000, Price = double.NaN };
            var second = new WatchAssistItemData { ID = "1", Security = security, Number = 2, TimeStamp = 1005, Price = 9.5 };

            Assert.Equal(first, second);
            Assert.Contains(second, new HashSet<WatchAssistItemData> { first });
        }
    }
}
