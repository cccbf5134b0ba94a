using System.IO;
using Product.B2B.NormeVik;
using Weldalio.Sdk;

namespace Product.B2B.ValvoLin
{
    /// <summary>
    /// ValvoLin's notice: the passport's notice page, shown once a day at start and from the menu
    /// (as NormeVik's), with the days kept in its own records.
    /// </summary>
    public class ValvoLinNotice : NormeVikNotice
    {
        public ValvoLinNotice()
            : base(Path.Combine(NewProtocol.AppdataPath, "ValvoLinNotice.xml"))
        {
        }
    }
}
