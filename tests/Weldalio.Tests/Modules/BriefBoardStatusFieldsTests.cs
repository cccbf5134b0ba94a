using System.IO;
using System.Linq;
using Weldalio.Sdk.Misc;
using Xunit;

namespace Weldalio.Tests.Modules
{
    /// <summary>
    /// 075's brief board lays out a stock's status from the tape settings: the columns of the tape's status page
    /// (the "StatusBoard" tab), in their order.
    /// </summary>
    public class BriefBoardStatusFieldsTests
    {
        [Fact]
        public void TheStatusFieldsAreTheStatusPageColumnsInOrder()
        {
            var path = Path.Combine(Path.GetTempPath(), "test_tape_" + Path.GetRandomFileName() + ".json");
            File.WriteAllText(path, @"[
  { ""ModuleKey"": ""BidAskBoard"", ""ModuleName"": ""买卖档口"", ""fields"": [ { ""name"": ""latest"", ""id"": 10 } ] },
  { ""ModuleKey"": ""StatusBoard"", ""ModuleName"": ""盘口数据"", ""fields"": [ { ""name"": ""open"", ""id"": 7 }, { ""name"": ""latest"", ""id"": 10 } ] }
]");
            try
            {
                Assert.Equal(new uint[] { 7, 10 }, new tape_custom_manager(path).status_field.Select(f => f.FieldID).ToArray());
                File.WriteAllText(path, "[]");
                Assert.Empty(new tape_custom_manager(path).status_field);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
