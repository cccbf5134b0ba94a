/*
 * Declares an empty Product class with only a parameterless constructor.
 */
using Weldalio;
using Weldalio.Core.Data;
using Weldalio.UI;

namespace Battlefield.Engine
{
    public class Product
    {
        public Product()
        {
        }
    }
}
