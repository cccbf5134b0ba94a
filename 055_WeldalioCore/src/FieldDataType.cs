namespace Weldalio.Core
{
  /// <summary>
  /// The data type of a field, which decides how its values are parsed and shown.
  /// </summary>
  public enum FieldDataType
  {
    Integer,
    Floating,
    Boolean,
    Text,
    UserDefined,
    Money,
    String,
    VALUE,
    UnsignedFixedPoint2,
    /// <summary>A time value (the sort reply's time columns).</summary>
    DateTime = 9,
    /// <summary>The name the sort replies give floating-point values.</summary>
    Double = Floating,
    /// <summary>The type a field requested by bare id is given (as DataModelConstants gives it).</summary>
    unknown = UserDefined,
    /// <summary>The beat pane's name for a text value (its empty opening-price placeholder).</summary>
    STRING_MATCH = String,
    /// <summary>Whole numbers shown in 万/亿 units, 32-bit ones and prices (FieldTextConverter's cases).</summary>
    Int64 = 10,
    Int32 = 11,
    Price = 12,
    /// <summary>UTF-8 text (the Python formulas' request fields).</summary>
    String_UTF8 = 13,
    /// <summary>The name the Telsatix field types give 64-bit whole numbers (FieldTypeConvert).</summary>
    Long = Int64,
    /// <summary>A 32-bit decimal value (068's cell factory's change column): a floating one.</summary>
    Decimal32Bits = Floating,
    /// <summary>The upper-case name 108's results pool gives text fields: the text type.</summary>
    STRING = String,
    /// <summary>The option board's name for 32-bit whole numbers (its days-left column).</summary>
    FieldDataTypeInt32 = Int32,
    /// <summary>108's candle share-table reader's name for its 32-bit columns, and 108's field item's for a floating value.</summary>
    int32 = Int32,
    DATATYPE_DOUBLE = Floating,
    /// <summary>059's trade-client handler's name for a 64-bit floating field (the V1 wire's double, SF_DOUBLE).</summary>
    FLOAT64 = Floating,
      // The security grid's names: a number, and raw bytes.
      NUMERIC = Floating,
      BINARY = 14,
      /// <summary>An amount of money shown in 万/亿 units (the trade lists' amount columns; the converter's floating case splits it so).</summary>
      Currency = Floating,
      Decimal = Floating,
      /// <summary>076's turnover widget's name for an amount in 万/亿 units: the same amount type.</summary>
      AMOUNT_ZH = Currency,
      /// <summary>No declared type: 089's field panel's label, shown as its text.</summary>
      None = 15,
      /// <summary>The option chain's and the older grids' name for a floating value.</summary>
      Float = Floating,
      /// <summary>Battlefield's bid/ask board's name for a whole number (its blank tips): the integer type.</summary>
      Int = Integer,
      /// <summary>108's new header tags' name for a defined text field (协议控制; the older header gives it String): the text type.</summary>
      Define = String,
      /// <summary>108's status-board loader's type for its board fields: a number shown in base 10, the floating type.</summary>
      Radix10 = Floating,
      /// <summary>089's new bid/ask board's names: an amount of money in 万/亿 units (Amount, MoneyAmount), and 委比/委差 as numbers.</summary>
      Amount = Currency,
      MoneyAmount = Currency,
      Number = Floating,
      /// <summary>108's new bid/ask board widget's names for the same money amounts (as Amount).</summary>
      AmountYuan = Currency,
      MoneyValue = Currency,
  }
}
