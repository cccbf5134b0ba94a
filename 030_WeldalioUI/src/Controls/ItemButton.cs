using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A button that stands as one entry of a list of choices (the float settings' shown items);
    /// subclasses take its style by this type's key.
    /// </summary>
    public class ItemButton : Button
    {
    }
}
