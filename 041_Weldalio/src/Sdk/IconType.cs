/*
 * Tells whether an icon comes from a resource or from a bitmap.
 */
namespace Weldalio.Sdk
{
    public enum IconType
    {
        Resource,
        Bitmap
    }
}
