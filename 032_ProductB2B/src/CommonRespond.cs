namespace Product.B2B
{
    /// <summary>
    /// The outcome of an account request (binding a phone, sending an SMS code): whether it succeeded and
    /// the text shown to the user.
    /// </summary>
    public class CommonRespond
    {
        public bool IsSucceed { get; set; }

        public string Message { get; set; }
    }
}
