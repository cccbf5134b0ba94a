using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Product.Voyager
{
    /// <summary>
    /// Stand-in: the update check of the Lumi companion that the claw panels host, which the main widget starts
    /// once signed in. The companion's update server (its address and reply) is not part of this code base, so
    /// the check finds no update: it logs that and ends.
    /// </summary>
    public sealed class LumiUpdateService
    {
        public static LumiUpdateService Instance { get; } = new LumiUpdateService();

        private LumiUpdateService()
        {
        }

        public Task CheckOnStartupAsync()
        {
            Logger.Info("[LumiUpdateService] no companion update service here: no update checked");
            return Task.CompletedTask;
        }
    }
}
