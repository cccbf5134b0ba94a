using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Indicator;
using Xunit;

namespace Weldalio.Tests.Charting
{
    public class PineScriptTests
    {
        private const string Script =
            "//@version=5\n" +
            "strategy(\"Cross\", overlay=true)\n" +
            "fast = input.int(9, title=\"Fast\", minval=1, maxval=50)\n" +
            "src = input(close, \"Source\")\n" +
            "mult = input(2.5)\n" +
            "show = input.bool(true, title=\"Show\")\n" +
            "mode = input.string(\"EMA\", title=\"Mode\", options=[\"EMA\", \"SMA\"])\n";

        [Fact]
        public void AScriptIsReadIntoItsDeclarationAndTypedInputs()
        {
            var script = PineScript.Parse(Script);

            Assert.Equal(5, script.Version);
            Assert.Equal(PineScriptType.Strategy, script.ScriptType);
            Assert.Equal("Cross", script.Title);
            Assert.True(script.Overlay);
            Assert.Equal(new[] { "Fast", "Source", "mult", "Show", "Mode" }, script.Inputs.Select(i => i.Title));
            Assert.Equal(PineInputType.Source, script.Inputs[1].InputType);   // plain input() with a series default
            Assert.Equal(PineInputType.Float, script.Inputs[2].InputType);    // plain input() with a number
            Assert.Equal("50", script.Inputs[0].MaxValue);
            Assert.Equal(new List<string> { "EMA", "SMA" }, script.Inputs[4].Options);

            var values = script.GetInputsDictionary();
            Assert.Equal(9, values["Fast"]);
            Assert.Equal(2.5, values["mult"]);
            Assert.Equal(true, values["Show"]);
            Assert.Equal("close", values["Source"]);
        }

        [Fact]
        public void OverridesReplaceDefaultsUnderTheInputTitle()
        {
            var script = PineScript.Parse(Script).SetInput("fast", 12).SetInputByVarName("mult", 3.0);

            Assert.Equal(12, script.GetInputValue("Fast"));
            Assert.Equal(3.0, script.GetInputsDictionary()["mult"]);
            Assert.Equal(2, script.GetOverriddenInputsDictionary().Count);
            Assert.Throws<ArgumentException>(() => script.SetInput("missing", 1));

            script.ClearInputOverrides();
            Assert.Equal(9, script.GetInputValue("Fast"));

            // no declaration: an untitled script of unknown kind, version 5
            var bare = PineScript.Parse("plot(close)");
            Assert.Equal(PineScriptType.Unknown, bare.ScriptType);
            Assert.Equal("Untitled", bare.Title);
            Assert.Equal(5, bare.Version);
            Assert.Throws<ArgumentException>(() => PineScript.Parse("  "));
        }

        [Fact]
        public void AnInputWhoseDefaultIsACallKeepsItsLaterArguments()
        {
            var input = PineScript.Parse("len = input.int(math.max(1, 2), title=\"Length\", minval=1)\n").Inputs[0];

            Assert.Equal("Length", input.Title);
            Assert.Equal("math.max(1, 2)", input.DefaultValue);
            Assert.Equal("1", input.MinValue);
        }

        [Fact]
        public void ColoursAreWrittenAlphaFirst()
        {
            Assert.Equal("#FFFF0000", IndictorEngine.ConvertRgbaToArgb("#FF0000"));
            Assert.Equal("#FF112233", IndictorEngine.ConvertRgbaToArgb("#123"));
        }
    }
}
