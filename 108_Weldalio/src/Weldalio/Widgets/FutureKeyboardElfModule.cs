using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 期货键盘精灵 模块模型
    /// </summary>
    public class FutureKeyboardElfModule : ViewableModule
    {
        /// <summary>
        /// 小部件标识符
        /// </summary>
        public override string WidgetKey => WidgetKeys.FutureKeyboardElf;

        /// <summary>
        /// 创建小部件
        /// </summary>
        /// <returns>期货键盘精灵</returns>
        public override Widget CreateWidget() => new FutureKeyboardElfWidget(this);
    }
}
