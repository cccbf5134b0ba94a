namespace Product.B2B
{
    public interface IPassportWebConfig
    {
        string WebURL { get; set; }
    }
}
