/*
 * Input to GetAll; the market code is the only parameter.
 */
namespace Weldalio.UGD.Application.Contracts.Dto.WarnType
{
    public class WarnTypeGetAllDto
    {
        public string MarketCode { get; set; } // 市场代码
    }
}
