/*
 * Exports the module through MEF as a ViewableModule keyed by InternalKeys.FutureKeyboardElf; each
 * CreateWidget call builds a new FutureKeyboardElfWidget bound to this module. CodeJson holds msg,
 * code and a data list, all starting non-null.
 */
using System.Collections.Generic;
using Weldalio.Sdk.ModuleModel;
using System.ComponentModel.Composition;
using Weldalio.Core;

namespace Module.FutureKeyboardElf
{
    [Export(typeof(ViewableModule))]
    public class FutureKeyboardElfModule : ViewableModule
    {
        public FutureKeyboardElfModule()
        {
        }

        public override ModuleKey key => InternalKeys.FutureKeyboardElf;

        public override Widget CreateWidget()
        {
            return new FutureKeyboardElfWidget(this);
        }
    }

    public class CodeJson
    {
        public string msg = string.Empty;
        public string code = string.Empty;
        public List<string> data = new List<string>();
    }
}
