namespace Weldalio.PPC
{
    /// <summary>
    /// The signed-in user as the channel's host reports it (CallStrategyEnmu.GetPrincipalInfo).
    /// </summary>
    public class PrincipalData
    {
        public string UserID { get; set; }
    }
}
