using System;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A security header that can show the DIY button: the button appears and runs the action
    /// given when clicked.
    /// </summary>
    public interface ISetDiyImage
    {
        void DiyButtonIsVisible(Action action);
    }
}
