/*
 * An immutable branch id and name pair. The constructor turns a null id, or the text NULL in any
 * casing, into an empty string, and turns a null name into an empty string, so neither property is
 * null.
 */
using System;

namespace Product.B2B;

public class BranchInfo
{
    /// <summary>
    /// branchId: 营业部ID
    /// branchName: 营业部名称
    /// </summary>
    public BranchInfo(string branchId, string branchName)
    {
        if (branchId == null || branchId.Equals("NULL", StringComparison.CurrentCultureIgnoreCase))
        {
            branchId = "";
        }

        BranchId = branchId;

        if (branchName == null)
        {
            branchName = "";
        }

        BranchName = branchName;
    }

    public string BranchId { get; }

    public string BranchName { get; }

    public override string ToString()
    {
        return BranchName ?? "";
    }
}
