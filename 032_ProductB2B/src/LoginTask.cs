/*
 * Holds one shared static Task field, which stays null until some code assigns it.
 */
using System.Threading.Tasks;

namespace Product.B2B
{
    public static class LoginTask
    {
        public static Task InitMicroMapping;
    }
}
