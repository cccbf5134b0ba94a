/*
 * Do returns void, so any result a handler computes must be written into the parameters or
 * replyData objects passed to it.
 */
namespace Weldalio.Core.Interfaces.Dto
{
    public interface ICalculatorHandler<TParameters, TReplyData>
    {
        void Do(TParameters parameters, TReplyData replyData);
    }
}
