/*
 * Builds branch lists from TradeIniReader settings and picks the branch to preselect.
 * GetBranchInfos reads a pipe-separated id|name list. GetBranchInfosByServer reads numbered server
 * entries after a prompt entry. GetSelectedBranch chooses from either list using a saved user
 * record.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Product.B2B;

internal static class DeptManager
{
    public static BranchInfo GetSelectedBranch(List<BranchInfo> branchs, UserRecordB2B record)
    {
        if (branchs == null || !branchs.Any())
        {
            return null;
        }

        BranchInfo selectedBranch = null;
        if (record != null)
        {
            // Matching prefers the same id and name, then the same id alone, then the list's first
            // entry; a null record goes straight to the first entry.
            selectedBranch = branchs.FirstOrDefault(a => a.BranchId == record.YYBID && a.BranchName == record.YYBName);
            if (selectedBranch == null)
            {
                selectedBranch = branchs.FirstOrDefault(a => a.BranchId == record.YYBID);
            }
        }

        if (selectedBranch == null)
        {
            selectedBranch = branchs.FirstOrDefault();
        }

        return selectedBranch;
    }


    // 通过配置文件查询营业部信息
    public static List<BranchInfo> GetBranchInfos()
    {
        List<BranchInfo> branchs = new List<BranchInfo>();
        string branchsValue = TradeIniReader.Instanse.GetSetting("SYSTEM", "WT_YYBIDS");
        if (!string.IsNullOrWhiteSpace(branchsValue))
        {
            // Example: "001|North|002|South" splits into four tokens, read as two id/name pairs; a
            // trailing id with no name, or any pair with an empty part, is dropped.
            string[] ids = branchsValue.Split(new[] { '|' }, StringSplitOptions.None);
            // 营业部数组的长度，用作边界控制
            int arrayLength = ids.Length;
            for (int i = 0; i < arrayLength; i = i + 2)
            {
                string branchId = ids[i].Trim();
                string branchName = "";
                if (i + 1 < arrayLength)
                {
                    branchName = ids[i + 1].Trim();
                }

                if (!string.IsNullOrEmpty(branchId) && !string.IsNullOrEmpty(branchName))
                {
                    BranchInfo branchInfo = new BranchInfo(branchId, branchName);
                    branchs.Add(branchInfo);
                }
            }
        }

        return branchs;
    }

    // 通过调用服务接口查询营业部信息
    public static List<BranchInfo> GetBranchInfosByServer()
    {
        List<BranchInfo> branchInfos = new List<BranchInfo>();

        // 添加提示
        branchInfos.Add(new BranchInfo(null, "请选择营业部"));

        // A missing or non-numeric count leaves only the prompt; otherwise keys such as
        // TCP/IP_NAME0 and TCP/IP_DEPTID0 are read up to the count minus one.
        if ( int.TryParse(TradeIniReader.Instanse.GetSetting("WT_SERVER", "TCP/IP_SERVER_NUM"), out int trade_number))
        {
            for (int i = 0; i < trade_number; i++)
            {
                string branchName = TradeIniReader.Instanse.GetSetting("WT_SERVER", $"{"TCP/IP_NAME"}{i}");
                string branchId = TradeIniReader.Instanse.GetSetting("WT_SERVER", $"{"TCP/IP_DEPTID"}{i}");
                if (!string.IsNullOrEmpty(branchId) && !string.IsNullOrEmpty(branchName))
                {

                    BranchInfo branchInfo = new BranchInfo(branchId, branchName);
                    branchInfos.Add(branchInfo);
                }
            }
        }

        return branchInfos;
    }
}
