namespace Product.Voyager
{
    /// <summary>
    /// Result of reading a file: missing and unparsable are reported separately.
    /// </summary>
    enum ReadError
    {
        Success,
        FileNotFound,
        ParseError,
        // The subscription manager's name for a read that succeeded.
        OK = Success
    }
}
