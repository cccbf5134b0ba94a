using System;
using System.Linq;
using Weldalio.Sdk;
using Xunit;

namespace Weldalio.Tests.Sdk
{
    /// <summary>The older grids' board_type as the GridIdentity that IBoardTypeSettable takes (the pools, option grids).</summary>
    public class BoardTypeIdentityTests
    {
        [Fact]
        public void EveryBoardTypeBecomesTheBoardOfItsName()
        {
            foreach (board_type type in Enum.GetValues(typeof(board_type)))
            {
                GridIdentity identity = type;
                Assert.Equal(string.Empty, identity.HeadGroupUniqueID);
                if (type != board_type.THIRD_PARTY)
                {
                    // A board with two names (self_stock = selfstock_type) prints either: its names must hold this one.
                    Assert.Contains(type.ToString(), Enum.GetNames(typeof(GridBoardTypes))
                        .Where(name => Enum.Parse(typeof(GridBoardTypes), name).Equals(identity.BoardType)));
                }
            }
            Assert.Equal(GridBoardTypes.AnnualReportEarnings, ((GridIdentity)board_type.THIRD_PARTY).BoardType);
            Assert.Equal(GridBoardTypes.negative_stock_pool_type, ((GridIdentity)board_type.negative_stock_pool_type).BoardType);
        }
    }
}
