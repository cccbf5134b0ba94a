/*
 * Gives every holder the same process-wide WeldalioContext, because the static property is
 * initialised once for the type however many holder instances are created.
 */
using Weldalio.Context;

namespace Product.Voyager
{
    /// <summary>
    /// Product.Voyager类库提供给BrisaLioContext的实现。
    /// </summary>
    class WeldalioContextHolder : IWeldalioContextHolder
    {
        public static WeldalioContext WeldalioContextInstance { get; } = new WeldalioContext();

        public IWeldalioContext WeldalioContext
        {
            get
            {
                return WeldalioContextInstance;
            }
        }
    }
}
