using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.DrawLineLib.Util;
using Weldalio.UGC;
using Xunit;

namespace Weldalio.Tests.Charting
{
    /// <summary>
    /// The draw-line code that runs without PresentationCore: where an extended line meets the
    /// plot area (the graphics' visibility and extended-line hits rest on it) and the key-point
    /// times a saved line is written and read with, and the account's folder it is saved in. The
    /// graphics themselves hold WPF pens and colours, so their own hit tests and XML round trip do
    /// not load under Mono.
    /// </summary>
    public class DrawlineGeometryTests
    {
        private static readonly Rect Plot = new Rect(0, 0, 100, 50);

        [Fact]
        public void AnExtendedLineIsClippedToThePlotFromLeftToRight()
        {
            Point left = default, right = default;
            DrawlineUtil.GetSeglineByTwoPoints(Plot, new Point(60, 30), new Point(40, 20), ref left, ref right);
            Assert.Equal(new Point(0, 0), left);
            Assert.Equal(new Point(100, 50), right);

            // A vertical line crosses the top and bottom edges.
            DrawlineUtil.GetSeglineByTwoPoints(Plot, new Point(30, 10), new Point(30, 20), ref left, ref right);
            Assert.Equal(new[] { 0.0, 50.0 }, new[] { left.Y, right.Y }.OrderBy(y => y));
            Assert.Equal(30, left.X);
        }

        [Fact]
        public void ALineThatMissesThePlotCollapsesToItsStartAndACornerToOnePoint()
        {
            Point left = default, right = default;
            DrawlineUtil.GetSeglineByTwoPoints(Plot, new Point(0, 60), new Point(10, 70), ref left, ref right);
            Assert.Equal(new Point(0, 60), left);
            Assert.Equal(left, right);
            Assert.Empty(DrawlineUtil.GetLineRectangleIntersections(new Point(0, 60), new Point(10, 70), Plot));

            // Through the corner (100, 0) only: the two edge hits there count once.
            var corner = DrawlineUtil.GetLineRectangleIntersections(new Point(90, -10), new Point(110, 10), Plot);
            Assert.Single(corner);
            Assert.Equal(100, corner[0].X, 6);
            Assert.Equal(0, corner[0].Y, 6);
        }

        [Fact]
        public void TwoVerticalLinesDrawnInOppositeDirectionsHaveNoCrossing()
        {
            // The flag channel meets its vertical helper (drawn downward) with a side drawn upward.
            Assert.False(DrawlineUtil.GetTwoLineInteractionPoint(new Point(30, 10), new Point(30, 20), new Point(60, 40), new Point(60, 5), out _));
            Assert.True(DrawlineUtil.GetTwoLineInteractionPoint(new Point(30, 10), new Point(30, 20), new Point(0, 0), new Point(60, 30), out Point crossing));
            Assert.Equal(new Point(30, 15), crossing);
        }

        [Fact]
        public void SavedKeyPointTimesReadBackByTheirLength()
        {
            var time = new DateTime(2024, 3, 5, 9, 31, 45);
            // SetDrawlineNodeValue writes key points as yyyyMMddHHmmss.
            Assert.Equal(time, DrawLineCommon.TryParseExactDateTime(time.ToString("yyyyMMddHHmmss")));
            Assert.Equal(new DateTime(2024, 3, 5, 9, 31, 0), DrawLineCommon.TryParseExactDateTime("202403050931"));
            Assert.Equal(new DateTime(2024, 3, 5), DrawLineCommon.TryParseExactDateTime("20240305"));
            Assert.Equal(default, DrawLineCommon.TryParseExactDateTime("2024030509"));
            Assert.Equal(default, DrawLineCommon.TryParseExactDateTime(null));
        }

        [Fact]
        public void SavedLinesGoToTheFolderOfTheAccountSignedInNow()
        {
            DrawLineControler.Current.RegisterType<SwitchingAccount, IAccountStorage>(true).Build();
            SwitchingAccount.Name = "drawline-test-a";
            var first = DrawLineCommon.DrawLineFolder;
            SwitchingAccount.Name = "drawline-test-b";
            var second = DrawLineCommon.DrawLineFolder;

            Assert.EndsWith("drawline-test-a\\DrawLine_New", first);
            Assert.EndsWith("drawline-test-b\\DrawLine_New", second);
            Directory.Delete(first);
            Directory.Delete(second);
        }

        [Fact]
        public void ALevelWithNoPresetIsCopiedIntoTheNewLineDefaults()
        {
            var defaults = new Weldalio.DrawLineLib.SpeedResistance();
            defaults.InitLinePropertyConfigs();
            var level = new Weldalio.DrawLineLib.LinePropertyConfig { Index = 0, Scale = 0.5 };
            defaults.UpdateLineConfigs(new DrawnLevels { LineConfigs = { level } });

            // Editing the drawn figure's level afterwards leaves the saved defaults as they were.
            level.Scale = 0.9;
            Assert.Equal(0.5, defaults.LinePropertyConfigs.Single(x => x.Index == 0).Scale);
        }

        private sealed class DrawnLevels : ILinePropertyConfig
        {
            public List<Weldalio.DrawLineLib.LinePropertyConfig> LineConfigs { get; } = new List<Weldalio.DrawLineLib.LinePropertyConfig>();
        }

        private sealed class SwitchingAccount : IAccountStorage
        {
            public static string Name;

            public string Account => Name;

            public string UserConfigDirectory => null;

            public string Cookies => null;

            public bool IsGuest => false;
        }
    }
}
