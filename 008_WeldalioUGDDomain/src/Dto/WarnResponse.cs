/*
 * Reply envelope for the warning API calls, carrying a status code, a message and typed Data.
 */
using Domain.Shared.Exceptions;

namespace Weldalio.UGD.Domain.Dto
{
    public class WarnResponse<T>
    {
        public int? Status_Code { get; set; }

        public string Status_Msg { get; set; }

        public T Data { get; set; }

        public void IsValid() 
        {
            // A null code also fails, since a null int? never equals 0. A blank message is
            // replaced by fallback text.
            if (this.Status_Code != 0)
            {
                var msg = string.IsNullOrWhiteSpace(Status_Msg) ? "预警接口调用失败" : Status_Msg;
                throw new HttpReturnFailedException($"ErrorCode:{Status_Code}; ErrMsg:{msg}");
            }
        }
    }
}
