/*
 * Layout settings for a security grid: message and share-menu flags, two context menus chosen from
 * SecurityGridContextMenu, and string header keys for menu entries.
 */
using Weldalio.Core;
namespace Weldalio.Widgets.Abstractions
{
    public interface ISecurityGridLayoutConfigurable
    {
        bool SendMessage { get; set; }

        bool ShareStockMenuAlwaysShow { get; set; }

        bool ShareStockBlockMiniMenuAlwaysShow { get; set; }

        SecurityGridContextMenu MiniContextMenu { get; set; }

        SecurityGridContextMenu ContextMenu { get; set; }

        string AddToMyFavContextMenuHeaderKey { get; set; }

		string MyNotesContextMenuHeaderKey { get; set; }

		string SecurityWarningHeader { get; set; }

        string MultiStockHeader { get; set; }
    }

    /// <summary>
    /// Values are distinct powers of two, with RemoveFromMyFavourite implicitly 2, so entries can
    /// be combined bitwise, e.g. AddToMyFavourite | MyNotes gives 17, though the enum carries no
    /// Flags attribute.
    /// </summary>
    public enum SecurityGridContextMenu
    {
        AddToMyFavourite = 1,
        RemoveFromMyFavourite,
        RemoveFromMyBlocks = 4,
        AddToMyBlocks = 8,
        MyNotes = 16,
        Mark = 32,
        SetTop = 64,
        SetButtom = 128,
        SecurityBelongs = 256,
        StockWarning = 512,
        MultiStock = 1024,
        ShareStockBlock = 2048
    }
}
