namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// What the Lumi shell hands a child instance on its private input at start
    /// (PrimaryBootstrapReader checks each value): the control pipe's name, the session, the shared
    /// secret, and the shell's process id, path and creation time.
    /// </summary>
    public sealed class PrimaryBootstrap
    {
        public string PipeName { get; set; } = "";
        public string SessionId { get; set; } = "";
        public string Secret { get; set; } = "";
        public int ClientPid { get; set; }
        public string ClientPath { get; set; } = "";
        public string ClientCreationFileTime { get; set; } = "";
    }
}
