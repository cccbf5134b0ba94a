namespace Weldalio.Sdk
{
    /// <summary>
    /// Why a request failed, handed to the Requestor's fail handlers; ServiceProvider logs its
    /// message.
    /// </summary>
    public class FailData
    {
        public FailData(string message)
        {
            this.message = message;
        }

        public string message { get; }
    }
}
