using System;

namespace PrefabComponent.Interfaces
{
    /// <summary>
    /// A view or view model that refreshes its texts when the UI language changes.
    /// </summary>
    public interface ILanguageChangedInterface
    {
        void LanguageChanged(object sender, EventArgs e);
    }
}
