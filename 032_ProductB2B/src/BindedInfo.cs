namespace Product.B2B
{
    /// <summary>
    /// Whether the user's account has a phone bound, and the (masked) phone the server gives when it has.
    /// </summary>
    public class BindedInfo
    {
        public bool IsBinded { get; set; }

        public string Phone { get; set; }
    }
}
