/*
 * Derives from SystemButton without adding behavior, passing both constructor strings straight to
 * the base.
 */
namespace Weldalio.UI.Controls
{
    public class SystemButton2 : SystemButton
    {
        /// <summary>
        /// Omitting char1 passes an empty string to the base.
        /// </summary>
        public SystemButton2(string char0, string char1 = "") : base(char0, char1)
        {

        }

    }
}
