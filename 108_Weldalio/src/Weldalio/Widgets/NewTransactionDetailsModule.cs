/*
 * Registers the transaction-details view as a module: it reports the NewTradingDetails widget key,
 * and each CreateWidget call builds a new NewTransactionDetailsWidget bound to this module.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Microsoft.Expression.Drawing.Core;
using System;
using System.Windows.Controls;
using System.Windows;

namespace Weldalio.Widgets
{
    public class NewTransactionDetailsModule : ViewableModule
    {
        public override String WidgetKey
        {
            get { return WidgetKeys.NewTradingDetails; }
        }

        public override Widget CreateWidget()
        {
            return new NewTransactionDetailsWidget(this);
        }
    }
}
