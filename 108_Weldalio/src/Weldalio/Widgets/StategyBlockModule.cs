using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Binds the strategy block widget key to a new StategyBlockWidget for each call.
    /// </summary>
    public class StategyBlockModule : ViewableModule
    {
        public override string WidgetKey { get { return WidgetKeys.StategyBlockSelectedSecurities; } }

        public override Widget CreateWidget()
        {
            // The strategy block shows A shares, as 076's BlockStragePage makes it.
            return new StategyBlockWidget(WeldalioTableHelper.GetIndentity(Weldalio.Sdk.GridBoardTypes.BOARD_TYPE_AGUP));
        }
    }
}
