/*
 * A single step that maps a TParam input to a TResult through Run.
 */
namespace Weldalio.Core.Interfaces.Interface.Ability
{
    public interface IStep<TParam, TResult>
    {
        TResult Run(TParam param);
    }
}
