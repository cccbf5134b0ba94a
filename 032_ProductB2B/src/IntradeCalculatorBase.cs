/*
 * Base for self-computed fields: each calculator holds the field it outputs and the input fields
 * it needs; subclasses implement Calculator.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Product.B2B;

public abstract class IntradeCalculatorBase : IIntradeCalculatorInterface
{
    /// <summary>
    /// 得到IntradeId
    /// </summary>
    public readonly Field calc_field;
    private readonly List<Field> ids = new List<Field>();

    public IntradeCalculatorBase(Field field, ICollection<Field> base_ids)
    {
        calc_field = field;
        // Copied, so later changes to base_ids don't reach this list.
        ids.AddRange(base_ids);
    }

    public abstract object Calculator(Security security, Dictionary<Field, object> dic);

    public ICollection<Field> GetCalculaterRequestIds()
    {
        return ids;
    }

    public Field GetCalcField()
    {
        return calc_field;
    }
}
