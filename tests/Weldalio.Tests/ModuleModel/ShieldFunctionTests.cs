using System.Collections.Generic;
using Weldalio.Sdk.ModuleModel;
using Xunit;

namespace Weldalio.Tests.ModuleModel
{
    public class ShieldFunctionTests
    {
        private sealed class Board : IShieldFunctionSettable
        {
            public IEnumerable<ShieldFunctionType> ShieldFunctions { get; set; }
        }

        [Fact]
        public void OnlyTheFunctionsThePageListsAreSwitchedOff()
        {
            // The super trader page hands its list to each child widget; a widget that got no list
            // keeps every function.
            var board = new Board();
            Assert.False(board.IsShiledFunction(ShieldFunctionType.Auction));

            board.ShieldFunctions = new List<ShieldFunctionType> { ShieldFunctionType.Auction, ShieldFunctionType.SEAQ };
            Assert.True(board.IsShiledFunction(ShieldFunctionType.Auction));
            Assert.False(board.IsShiledFunction(ShieldFunctionType.DisableRightMenu));
        }
    }
}
