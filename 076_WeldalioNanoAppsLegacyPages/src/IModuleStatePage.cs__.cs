using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Weldalio.Core;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;

namespace Weldalio.NanoApps.LegacyPages
{
    public enum MessageType
    {
        CreateNewSubPage,
        L2SubPage,
        RightLayoutButtonClick,
        LeftLayoutButtonClick,
        CloseAll,
        OpenAll,
        // The quotation page's and its layout's messages (QuotationPage, QuotationLayout).
        QuotationPagesGotoHistoryPageFailed,
        RightLayouterVisibleChanged,
        LeftLayouterVisibleChanged,
        BottomLayouterVisibleChanged,
        TaskRestCallBack,
    }

    /// <summary>
    /// Handlers receive the message kind, whether the panel it names is now shown, and whether
    /// the change is to be saved (the quotation page's handler and its layout's calls give both).
    /// </summary>
    public delegate void EventMessageNotify(MessageType type, bool visible = false, bool isWriteFile = true);
}
