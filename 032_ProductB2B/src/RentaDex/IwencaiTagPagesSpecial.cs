/*
 * Iwencai tag pages with the base behavior unchanged.
 */
using System.Net.Http;
using System.Windows;

namespace Product.B2B.RentaDex
{
    class IwencaiTagPagesSpecial : IwencaiTagPages
    {
       
    }
}
