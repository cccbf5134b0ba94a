using System;

namespace Weldalio.Sdk.ModuleModel
{
    public delegate void PageChangedEventHandler(object sender, EventArgs e);

    /// <summary>
    /// Tells which page the product shows now.
    /// </summary>
    public class PageChangedEventArgs : EventArgs
    {
        public string PageName { get; set; }
    }
}
