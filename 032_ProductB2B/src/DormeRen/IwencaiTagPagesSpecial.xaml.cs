/*
 * An IwencaiTagPages subclass whose constructor only chains to the base constructor, so all
 * behaviour is inherited.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Product.B2B.DormeRen
{
    class IwencaiTagPagesSpecial : IwencaiTagPages
    {
        public IwencaiTagPagesSpecial() : base()
        {
        }
    }
}
