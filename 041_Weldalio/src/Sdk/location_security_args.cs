using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// A jump to a security from a list (the belongs lists): the security, where the jump came from,
    /// and the block to open it in once the row is known.
    /// </summary>
    public class location_security_args
    {
        public location_security_args(Security security, where_from_type from_type)
        {
            this.security = security;
            this.from_type = from_type;
        }

        public Security security;

        public where_from_type from_type;

        public Block target_block;
    }
}
