using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Weldalio.UI;

namespace Weldalio.Sdk
{
    public class IndicatorFileManager
    {
        private static List<FuncModel> _localFuncModelCache;
        public static string BaseDir
        {
            get => AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Help text layout: a line with the name and short definition, then the usage, remark and
        /// example sections. A section is left out when its field is empty, and each section except
        /// the example ends with a blank line.
        /// </summary>
        public static string GetComposedFullDesp(FuncModel funcModel)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"{funcModel.Name} {funcModel.ShortDefine}\n");
            if (!string.IsNullOrEmpty(funcModel.Instruction))
            {
                sb.AppendLine($"用法：");
                sb.AppendLine($"{funcModel.Instruction}\n");
            }
            if (!string.IsNullOrEmpty(funcModel.Remark))
            {
                sb.AppendLine($"备注：");
                sb.AppendLine($"{funcModel.Remark}\n");
            }
            if (!string.IsNullOrEmpty(funcModel.Example))
            {
                sb.AppendLine($"示例：");
                sb.AppendLine($"{funcModel.Example}");
            }
            return sb.ToString();
        }

        /// <summary>
        /// 系统指标函数信息
        /// </summary>
        public static List<FuncModel> GetSystemFunInfoList()
        {
            // The list loads once per process. Callers share the same list instance, so changes
            // they make are visible to all later callers.
            if (_localFuncModelCache != null)
                return _localFuncModelCache;

            string relativePath = $"modules\\MyLanguageFuncLib\\all_func.json";
            // The path is built by plain string concatenation onto BaseDirectory with backslash
            // separators. A missing file throws from OpenRead.
            using (FileStream fileStream = File.OpenRead(AppDomain.CurrentDomain.BaseDirectory + relativePath))
            {
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    string jsonString = streamReader.ReadToEnd();
                    FuncModelResp funcModelResp = JsonParser.Instanse.DeserializeToStr<FuncModelResp>(jsonString);
                    // If deserialization gives null, nothing is cached and an empty list is
                    // returned, so the next call reads the file again.
                    if (funcModelResp != null)
                    {
                        _localFuncModelCache = funcModelResp.Data;
                        return _localFuncModelCache;
                    }
                }
            }

            return new List<FuncModel>();
        }

    }
}
