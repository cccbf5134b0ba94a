/*
 * Turns two encoded quote fields into yes/no text. stock_type is an integer whose separate decimal
 * digits carry flags coded 1 or 2. sign is a string that carries letter flags at fixed character
 * positions. Each calculator picks one digit with % and / or one character by index. Some
 * calculators choose the source by code prefix, and others by parent market: ShanghaiIndex reads
 * sign and ShenzhenIndex reads stock_type. Results are 是/否 or DefineText values. Text that doesn't
 * parse, a digit that isn't 1 or 2, an unknown market or an exception falls through to "--" or
 * DefineText.NORule. Three of the calculators also log the exception.
 */
using Weldalio.DataModel.Business;
using System;
using Weldalio.Core.Protocols;
using Weldalio.Core.DataModel;

namespace Weldalio.Core.Calculator.Calculators
{
  /// <summary>
  /// 即时   是否盈利不达标
  /// </summary>
  public class CalculatorIsEarning : CalculatorBase, ICalculatorInterface
  {
    public CalculatorIsEarning()
      : base(QuoteFields.IsEarning, new QuoteField[] { QuoteFields.stock_type ,QuoteFields.sign })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        //如果是创业板 走这里
        if (security.Code.ToString().StartsWith("30"))
        {
          // Codes starting with "30" read the numeric stock_type, and every other code reads the
          // sign string instead.
          string StockType1 = DataPool.GetValue(security, QuoteFields.stock_type).ToString();
          int IntValue;
          if (int.TryParse(StockType1, out IntValue))
          {

            // The ones digit is the flag: 1 gives 否 and 2 gives 是. Any other digit, or text that
            // doesn't parse as int, falls through to "--". Example: 1201 % 10 = 1 gives 否.
            int LEvel = IntValue % 10;
            if (LEvel == 1)
            {
              return "否";
            }
            else if (LEvel == 2)
            {
              return "是";
            }
          }
        }
        else
        {
          //主板
          string StockType2 = DataPool.GetValue(security, QuoteFields.sign).ToString();
          if (!string.IsNullOrEmpty(StockType2))
          {
            // Only a "U" at index 7 gives 否. A string shorter than 8 characters, or any other
            // character there, gives 是. An empty string gives "--".
            if (StockType2.Length >= 8)
            {
              string value = StockType2.Substring(7, 1);
              if (value == "U")
              {
                return "否";
              }
            }

            return "是";
          }
        }
      }
      catch (Exception)
      {
      }
      return "--";
    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }

  /// <summary>
  /// 即时   未盈利特别标志
  /// </summary>
  public class CalculatorNotYepEarning : CalculatorBase, ICalculatorInterface
  {
    public CalculatorNotYepEarning()
      : base(QuoteFields.NotYepEarning, new QuoteField[] { QuoteFields.stock_type ,QuoteFields.sign })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        // ParentMarket decides the source: Shanghai reads sign, Shenzhen reads stock_type, and any
        // other market returns "--".
        Market marketBase = security.Market.ParentMarket;
        if (marketBase.Equals(Markets.ShanghaiIndex))
        {
          string StockType2 = DataPool.GetValue(security, QuoteFields.sign).ToString();
          if (!string.IsNullOrEmpty(StockType2))
          {
            if (StockType2.Length >= 8)
            {
              string value = StockType2.Substring(7, 1);
              // The mapping is the reverse of CalculatorIsEarning's sign branch: here a "U" at
              // index 7 means 是.
              if (value == "U")
              {
                return "是";
              }
            }

            return "否";
          }
        }
        //如果是深圳的股代码   主板还有创业板
        else if (marketBase.Equals(Markets.ShenzhenIndex))
        {
          string StockType1 =  DataPool.GetValue(security, QuoteFields.stock_type).ToString();
          int IntValue;
          if (int.TryParse(StockType1, out IntValue))
          {
            // Unlike CalculatorIsEarning, any parsed value whose ones digit is not 1 gives 否; for
            // example, 1201 gives 是 and 1203 gives 否.
            int LEvel = IntValue % 10;
            if (LEvel == 1)
            {
              return "是";
            }

            return "否";
          }
        }
      }
      catch (Exception e)
      {
        // The exception is logged together with the class name, and the result is still "--".
        Logger.Error(string.Format("{0} Error {1}", typeof(CalculatorNotYepEarning), e.ToString()), true);
      }
      return "--";
    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }

  /// <summary>
  /// 即时   是否盈利不达标
  /// </summary>
  public class CalculatorIsEarningCYB : CalculatorBase, ICalculatorInterface
  {
    public CalculatorIsEarningCYB()
      : base(QuoteFields.IsEarningCYB, new QuoteField[] { QuoteFields.stock_type })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        string StockType1 = DataPool.GetValue(security, QuoteFields.stock_type).ToString();
        int IntValue;
        if (int.TryParse(StockType1, out IntValue))
        {

          // Uses the same ones-digit rule as the stock_type branch of CalculatorIsEarning, but
          // without the code-prefix check, so it applies to any security it is given.
          int LEvel = IntValue % 10;
          if (LEvel == 1)
          {
            return "否";
          }
          else if (LEvel == 2)
          {
            return "是";
          }
        }
      }
      catch (Exception)
      {

      }
      return "--";
    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }

  /// <summary>
  /// 即时   是否协议重组
  /// </summary>
  public class CalculatorIsXieyi : CalculatorBase, ICalculatorInterface
  {
    public CalculatorIsXieyi()
      : base(QuoteFields.IsXieYi, new QuoteField[] { QuoteFields.stock_type })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        string StockType1 = DataPool.GetValue(security, QuoteFields.stock_type).ToString();
        int IntValue;
        if (int.TryParse(StockType1, out IntValue))
        {

          // Takes the ten-thousands digit: (12345 % 100000) / 10000 = 1 gives 是, 2 gives 否, and
          // any other digit gives "--".
          int LEvel = (IntValue % 100000) / 10000;
          if (LEvel == 1)
          {
            return "是";
          }
          else if (LEvel == 2)
          {
            return "否";
          }
        }
      }
      catch (Exception)
      {

      }
      return "--";
    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }

  /// <summary>
  /// 即时   是否已注册
  /// </summary>
  public class CalculatorIsReg : CalculatorBase, ICalculatorInterface
  {
    public CalculatorIsReg()
      : base(QuoteFields.IsReg, new QuoteField[] { QuoteFields.stock_type })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        string StockType1 = DataPool.GetValue(security, QuoteFields.stock_type).ToString();
        int IntValue;
        if (int.TryParse(StockType1, out IntValue))
        {

          // Takes the thousands digit: (12345 % 10000) / 1000 = 2 gives 否, 1 gives 是, and any
          // other digit gives "--".
          int LEvel = (IntValue % 10000) / 1000;
          if (LEvel == 1)
          {
            return "是";
          }
          else if (LEvel == 2)
          {
            return "否";
          }
        }
      }
      catch (Exception)
      {

      }
      return "--";
    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }

  /// <summary>
  /// 即时   根据特殊处理方式      返回盘口信息
  /// </summary>
  public class calculator_calc_FUNDTIP : CalculatorBase, ICalculatorInterface
  {
    public calculator_calc_FUNDTIP()
      : base(QuoteFields.FundLimitTip, new QuoteField[] { QuoteFields.latest })
    {
    }

    public object Calculator(Security security)
    {
      // Returns the fixed text "20%" for every security without reading latest, even though latest
      // is registered as its input.
      return "20%";
    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }

  /// <summary>
  /// 即时   退市特色板块处理    ST P* PT
  /// </summary>
  public class CalculatorTGTQ : CalculatorBase, ICalculatorInterface
  {
    public CalculatorTGTQ()
      : base(QuoteFields.TGTQ, new QuoteField[] { QuoteFields.TGTQ })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        string Tgtq = DataPool.GetValue(security, QuoteFields.TGTQ).ToString();

        // Only the exact texts "0" and "1" map to a label. Any other text gives "--", and so does
        // a null value, because its ToString throws.
        if (Tgtq == "0")
        {
          return "否";
        }
        else if (Tgtq == "1")
        {
          return "是";
        }
      }
      catch (Exception)
      {

      }
      return "--";
    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }

  /// <summary>
  /// 即时   是否未股改
  /// </summary>
  public class CalculatorDefineIsReg : CalculatorBase, ICalculatorInterface
  {
    public CalculatorDefineIsReg()
      : base(QuoteFields.DefineIsReg, new QuoteField[] { QuoteFields.stock_type ,QuoteFields.sign })
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        Market marketBase = security.Market.ParentMarket;
        if (marketBase.Equals(Markets.ShanghaiIndex))
        {
          string StockType2 =DataPool.GetValue(security, QuoteFields.sign).ToString();
          if (!string.IsNullOrEmpty(StockType2))
          {
            // In Shanghai, a "Y" at index 10 of sign gives IsReg. A string shorter than 11
            // characters, or any other character there, gives NotReg, and an empty string gives
            // NORule.
            if (StockType2.Length >= 11)
            {
              string value = StockType2.Substring(10, 1);
              if (value == "Y")
              {
                return DefineText.IsReg;
              }
            }

            return DefineText.NotReg;
          }
        }
        else if (marketBase.Equals(Markets.ShenzhenIndex))
        {
          string StockType1 = DataPool.GetValue(security, QuoteFields.stock_type).ToString();

          int IntValue;
          if (int.TryParse(StockType1, out IntValue))
          {

            // In Shenzhen, the thousands digit is read as in CalculatorIsReg: 1 gives IsReg, 2
            // gives NotReg, and any other digit gives NORule.
            int LEvel = (IntValue % 10000) / 1000;
            if (LEvel == 1)
            {
              return DefineText.IsReg;
            }
            else if (LEvel == 2)
            {
              return DefineText.NotReg;
            }
          }
        }
      }
      catch (Exception e)
      {
        Logger.Error(string.Format("{0} Error {1}", typeof(CalculatorDefineIsReg), e.ToString()), true);
      }
      return DefineText.NORule;
    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }

  /// <summary>
  /// 即时   特殊处理方式
  /// </summary>
  public class CalculatorDefineVoteRightDiff : CalculatorBase, ICalculatorInterface
  {
    public CalculatorDefineVoteRightDiff()
      : base(QuoteFields.DefineVoteRightDiff, new QuoteField[] { QuoteFields.stock_type ,QuoteFields.sign})
    {
    }

    public object Calculator(Security security)
    {
      try
      {
        Market marketBase = security.Market.ParentMarket;
        if (marketBase.Equals(Markets.ShanghaiIndex))
        {
          string StockType2 = DataPool.GetValue(security, QuoteFields.sign).ToString();
          if (!string.IsNullOrEmpty(StockType2))
          {
            // In Shanghai, a "W" at index 8 of sign gives IsDiff. A string shorter than 9
            // characters, or any other character there, gives NotDiff.
            if (StockType2.Length >= 9)
            {
              string value = StockType2.Substring(8, 1);
              if (value == "W")
              {
                return DefineText.IsDiff;
              }
            }

            return DefineText.NotDiff;
          }
        }
        else if (marketBase.Equals(Markets.ShenzhenIndex))
        {
          string StockType1 = DataPool.GetValue(security, QuoteFields.stock_type).ToString();

          int IntValue;
          if (int.TryParse(StockType1, out IntValue))
          {

            // Takes the tens digit: 12315 gives (15) / 10 = 1, which is IsDiff; 12345 gives 4,
            // which matches neither code, so the result is NORule.
            int LEvel = (IntValue % 100) / 10;
            if (LEvel == 1)
            {
              return DefineText.IsDiff;
            }
            else if (LEvel == 2)
            {
              return DefineText.NotDiff;
            }
          }
        }
      }
      catch (Exception e)
      {
        Logger.Error(string.Format("{0} Error {1}", typeof(CalculatorDefineVoteRightDiff), e.ToString()), true);
      }
      return DefineText.NORule;
    }

    public QuoteField GetCalcField()
    {
      return calc_field;
    }
  }
}
