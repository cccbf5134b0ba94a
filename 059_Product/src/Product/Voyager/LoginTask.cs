/*
 * Holds one shared task handle that other code can assign and await; it starts as null.
 */
namespace Product.Voyager
{
    public static class LoginTask
    {
        public static System.Threading.Tasks.Task InitMicroMapping;
    }
}
