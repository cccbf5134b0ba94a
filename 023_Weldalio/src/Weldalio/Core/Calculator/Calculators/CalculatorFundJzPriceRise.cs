using Weldalio.DataModel.Business;
using System;
using Weldalio.Core.Protocols;

namespace Weldalio.Core.Calculator.Calculators
{
  /// <summary>
  /// 即时   涨跌价格
  /// </summary>
  public class CalculatorFundJzPutPricePercentage : CalculatorBase, ICalculatorInterface
  {
    public CalculatorFundJzPutPricePercentage()
      : base(QuoteFields.ETFYJL, new QuoteField[] { QuoteFields.latest, QuoteFields.YJLX })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        double YJLX = Convert.ToDouble(DataPool.GetValue(security, QuoteFields.YJLX));

        double latest = 0;
        latest = Convert.ToDouble(DataPool.GetValue(security, QuoteFields.latest));
        double Suan = latest - YJLX;
        // A zero or missing YJLX returns NaN here instead of dividing. Example: latest 1.05 and
        // YJLX 1.00 give (0.05 / 1.00) × 100 = 5.
        if (YJLX != 0)
        {
          return Suan / YJLX * 100;
        }
      }
      catch (Exception)
      {

      }
      return double.NaN;
    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }


  /// <summary>
  /// 即时   涨跌幅
  /// </summary>
  public class CalculatorFundJzRisePercentage : CalculatorBase, ICalculatorInterface
  {
    public CalculatorFundJzRisePercentage()
      : base(QuoteFields.ETFJZZDF, new QuoteField[] { QuoteFields.YJLX, QuoteFields.HQSYL })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        double YJSYL = Convert.ToDouble(DataPool.GetValue(security, QuoteFields.HQSYL));

        double HQLX = 0;
        HQLX = Convert.ToDouble(DataPool.GetValue(security, QuoteFields.YJLX));
        double jisuan = HQLX - YJSYL;

        // Example: HQLX 1.02 and YJSYL 1.00 give 2. Because HQLX must also be nonzero, a missing
        // HQLX (converted to 0) returns NaN instead of −100.
        if (YJSYL != 0 && HQLX != 0)
        {
          return jisuan / YJSYL * 100;
        }
      }
      catch (Exception)
      {

      }
      return double.NaN;
    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }

  /// <summary>
  /// 即时   涨跌额
  /// </summary>
  public class CalculatorFundRiseAmount : CalculatorBase, ICalculatorInterface
  {
    public CalculatorFundRiseAmount()
      : base(QuoteFields.ETFJZZD, new QuoteField[] { QuoteFields.YJLX, QuoteFields.HQSYL })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        double YJLX = Convert.ToDouble(DataPool.GetValue(security, QuoteFields.YJLX));

        // A zero or missing YJLX returns NaN before HQSYL is read. Only YJLX is tested, so an
        // HQSYL of 0 makes the result equal YJLX.
        if (YJLX == 0)
        {
          return double.NaN;
        }


        double HQSYL = Convert.ToDouble(DataPool.GetValue(security, QuoteFields.HQSYL));
        double jisuan = YJLX - HQSYL;
        return jisuan;
      }
      catch (Exception)
      {

      }
      return double.NaN;
    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }
  /// <summary>
  /// 计算新三版发行方式
  /// </summary>
  class CalculatorIssuingBusiness : CalculatorBase, ICalculatorInterface
  {
    public CalculatorIssuingBusiness()
      : base(QuoteFields.IssuingBusiness, new QuoteField[] {QuoteFields.ZQJB,QuoteFields.BusinessStatus })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        //获取交易状态值
        string  IssuingBusStatus = DataPool.GetValue(security, QuoteFields.BusinessStatus).ToString();
        // If DataPool returns null for either field, ToString throws and the catch returns "--".
        string ZQJB = DataPool.GetValue(security, QuoteFields.ZQJB).ToString();
        NewThreeBoardType type = NewThreeBoardHelper.GetType(security, ZQJB);
        // Only securities classified as IssuingTransaction get a label; all others show "--".
        if (type != NewThreeBoardType.IssuingTransaction)
        {
          return "--";
        }

        if (string.IsNullOrEmpty(IssuingBusStatus))
        {
          return "--";
        }

        // The status string carries one flag per position, tested in the order 0, 1, 2, and the
        // first 'T' wins; for example, "FTF" gives 定价发行. If a position being tested is past the
        // end of the string, the indexer throws and the catch returns "--".
        if (IssuingBusStatus[0] == 'T')
        {
          return "询价发行";
        }

        if (IssuingBusStatus[1] == 'T')
        {
          return "定价发行";
        }

        if (IssuingBusStatus[2] == 'T')
        {
          return "竞价发行";
        }
      }
      catch
      {
        //返回空值，代表计算失败
        return "--";
      }
      return "--";
    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }
}
