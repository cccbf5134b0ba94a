/*
 * Lets a caller enable or disable a visual and clear it.
 */
namespace GalvoLin.Abstractions
{
    public interface IVisualControllable
    {
        bool IsVisualEnable { get; set; }

        void Clear();
    }
}
