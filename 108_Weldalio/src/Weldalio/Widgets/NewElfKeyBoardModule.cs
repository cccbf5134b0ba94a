/*
 * Module that pairs the new keyboard elf widget key with a factory returning a
 * NewElfKeyboardWidget bound to this module.
 */
using System.Collections.Concurrent;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    public class NewElfKeyBoardModule : ViewableModule
    {
        public override string WidgetKey => WidgetKeys.NewKeyboardElf;

        public override Widget CreateWidget()
        {
            return new NewElfKeyboardWidget(this);
        }

    }

   

}
