namespace Weldalio.Sdk
{
    /// <summary>
    /// The kind of edit applied to the self-selected stock list.
    /// </summary>
    public enum SelfBehaveType
    {
        Add = 0,
        Delete = 1,
        Move = 2,
        Sort = 3,
    }
}
