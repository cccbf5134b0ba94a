using System;
using System.Windows.Input;
using Weldalio.UI.Controls;
using Xunit;

namespace Weldalio.Tests.UI
{
    public class CommandTests
    {
        [Fact]
        public void CommandAlwaysRunsAndHandsItsParameterToTheHandler()
        {
            var command = new Command();
            object sender = null;
            command.OnExecute += (s, e) => sender = s;

            Assert.True(((ICommand)command).CanExecute(null));
            Assert.True(command.CanExecute("anything"));
            command.Execute("row 3");

            Assert.Equal("row 3", sender);
        }

        [Fact]
        public void CommandWithoutHandlerDoesNothing()
        {
            new Command().Execute(1);
        }
    }
}
