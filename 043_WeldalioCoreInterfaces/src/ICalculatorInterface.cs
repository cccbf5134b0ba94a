namespace Weldalio.Core.Interfaces
{
    /// <summary>
    /// The calculator contract under the interfaces' namespace: one with Weldalio.Core's, so a
    /// calculator declared with either registers in CalculatorCenter.
    /// </summary>
    public interface ICalculatorInterface : Weldalio.Core.ICalculatorInterface
    {
    }

    /// <summary>
    /// The from-dictionary calculator contract, one with Weldalio.Core's.
    /// </summary>
    public interface ICalculatorFromDicInterface : Weldalio.Core.ICalculatorFromDicInterface
    {
    }
}
