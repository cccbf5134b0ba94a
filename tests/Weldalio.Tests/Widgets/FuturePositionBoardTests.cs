using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The futures position board keeps, from each report of the order program that
    /// FutureOrderHelper parses, only the positions of its own contract; a CLEAR report empties it.
    /// </summary>
    [Collection("OrderProgramReports")]
    public class FuturePositionBoardTests
    {
        [Fact]
        public void BoardKeepsTheCastContractsPositionsFromEachReport()
        {
            var board = new FuturePositionSelection { Security = Security.FromString("UIFFIF2401") };
            System.Action<List<FuturePosition>> update = board.Update;
            FutureOrderHelper.PositionNotify += update;
            try
            {
                FutureOrderHelper.RecivePositionAndResting("IF2401|2|L|3500.2|120,IC2401|1|S|5000|-30,IF2401|bad,IF2401|1|S|3510|-4;", true);
                Assert.Equal(new[] { "L", "S" }, board.Positions.Select(p => p.PosSide));
                Assert.Equal(3500.2, board.Positions[0].Cost);

                FutureOrderHelper.RecivePositionAndResting("CLEAR;", true);
                Assert.Empty(board.Positions);
            }
            finally
            {
                FutureOrderHelper.PositionNotify -= update;
            }
        }
    }
}
