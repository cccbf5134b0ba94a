/*
 * Keeps two fixed identifier strings as constants in a class that cannot be instantiated.
 */
namespace CynoLix
{
    public sealed class ElkIds
    {
        public const string WeldalioB2CRunInstallId = "199991541639380609733wy5mckcg950";
        public const string WeldalioB2CRunUpdateId = "199991541639380609733wy5mckcg951";

        private ElkIds()
        {

        }
    }
}
