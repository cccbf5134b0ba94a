using System.Windows;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A product (an edition of the terminal) that ModuleHost.RunProduct creates by its type name
    /// and runs.
    /// </summary>
    public interface IProduct
    {
        /// <summary>
        /// The product's name, shown as the main window's title.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// The product's shell widget, which shows the pages.
        /// </summary>
        ProductWidget MainWidget { get; }

        /// <summary>
        /// The product's edition settings that its widgets read.
        /// </summary>
        ProductVersion Version { get; }

        /// <summary>
        /// Builds the main window the application runs with.
        /// </summary>
        Window CreateMainWindow();
    }
}
