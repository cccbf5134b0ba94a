/*
 * An IwencaiTagPages subclass whose constructor only calls the base constructor.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.GarleVo
{
    class IwencaiTagPagesSpecial : IwencaiTagPages
    {
        public IwencaiTagPagesSpecial() : base()
        {
        }
    }
}
