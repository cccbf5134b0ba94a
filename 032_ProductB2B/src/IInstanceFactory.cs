namespace Product.B2B
{
    /// <summary>
    /// The factory an edition hands its product (B2BInstanceFactory is the one the editions
    /// derive from): the product makes its settings, shell, login box and pages through it.
    /// </summary>
    public interface IInstanceFactory
    {
    }
}
