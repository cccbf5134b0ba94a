/*
 * Declares a read-write AuthInfoModel property for types that carry authentication data.
 */
namespace CSharpGMS.Business.Auth
{
    public interface IAuthHandler
    {
        AuthInfoModel AuthInfo { get; set; }
    }
}
