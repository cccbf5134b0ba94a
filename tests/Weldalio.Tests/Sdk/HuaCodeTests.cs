using System.Collections.Generic;
using System.Reflection;
using Weldalio.Context.Misc;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>A share code from the message center reaches the page of its function.</summary>
    public class HuaCodeTests
    {
        [Fact]
        public void GoodCodesReachTheListenersOnceUnlessForcedAndBadOnesAreDropped()
        {
            const string code = "<HuaCode Version=\"1\" User=\"ab12\" Function=\"BlockShare\" Product=\"p\" Compress=\"None\" Encode=\"None\"><Block/></HuaCode>";
            var heard = new List<(string function, string user, string data)>();
            IHuaCodeManager manager = HuaCodeManager.instance;
            manager.HuaCodeReceived += (head, data) => heard.Add((head.Fuction, head.GetSecuryName(), data));

            manager.HandleHuaCode(code, true);
            manager.HandleHuaCode(code, false);
            manager.HandleHuaCode("<HuaCode Version=\"-1\"/>", true);
            manager.HandleHuaCode("<HuaCode Version=\"x\"/>", true);
            manager.HandleHuaCode("not a code", true);
            manager.HandleHuaCode(code, true, true);

            Assert.Equal(2, heard.Count);
            Assert.Equal(("BlockShare", "a******2", code), heard[0]);
        }

        [Fact]
        public void ASharedDocumentIsACodeTheReceiverTakesWithItsFunctionAndData()
        {
            var make = typeof(HuaCodeManager).GetMethod("MakeHuaCodeDocument", BindingFlags.Static | BindingFlags.NonPublic);
            var shared = (string)make.Invoke(null, new object[] { "ab12", "BigTradeAnlysis", "<?xml version=\"1.0\" encoding=\"utf-8\"?><BigTradeAnlysis code=\"600000\"><data/></BigTradeAnlysis>" });
            var heard = new List<(string function, string data)>();
            IHuaCodeManager manager = HuaCodeManager.instance;
            manager.HuaCodeReceived += (head, data) => heard.Add((head.Fuction, data));

            manager.HandleHuaCode(shared, true);

            var (function, data) = Assert.Single(heard);
            Assert.Equal("BigTradeAnlysis", function);
            Assert.Contains("<BigTradeAnlysis code=\"600000\"><data /></BigTradeAnlysis>", data);
        }
    }
}
