/*
 * Declares ISaveBlockSettable, a contract of three parameterless void methods, Save, Cancel and
 * Edit. The interface itself fixes no order in which they must be called.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Threading;
using Client.Core.Themes;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Data;
using Modules.QuotationData.Export;
using module;
using module.data;
using module.market;
using module.reactive;
using module.trade.strategy;
using security_list;
using handler = Client.Core.LoadRequestHandler;

namespace Module.TorteLio
{
    public interface ISaveBlockSettable
    {
        void Save();
        void Cancel();
        void Edit();
    }
}
