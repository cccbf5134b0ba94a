/*
 * Cloud-map query sends only the client version; the reply brings industry data plus an error
 * code.
 */
using Weldalio.Plugins;
namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IQueryCloudMapParameters
    {
        string AppVersion { get; set; }//客户端版本
    }

    public interface IQueryCloudMapResponse : IBusinessResponse
    {
        IndustryData Data { get; set; }
    }
}
