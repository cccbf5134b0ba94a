/*
 * Stores and loads multi-screen layout data as JSON files in a per-user folder under the
 * application directory. Setting ConfigDirectoryName builds that folder path, and every other
 * member reads or writes inside it, so the name must be set first. One index file holds the list
 * of layout models, and each layout's own JSON sits beside it as a separate file. Read failures
 * are logged and come back as null, so callers see them the same as absent data.
 */
using Weldalio.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Weldalio.Sdk.MultiScreen
{
    public class DiyLayoutConfig : IMSConfig
    {
        /// <summary>
        /// Null until ConfigDirectoryName is set; Directory.Exists then returns false, so reads
        /// return null.
        /// </summary>
        private string _configDirectory;
        private string _configDirectoryName;
        public string ConfigDirectoryName {
            get { return _configDirectoryName; }
            set
            {
                _configDirectoryName = value;
                var account = Helpers.GetCurUserName();
                _configDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"users\\{account}\\MultiScreen\\{_configDirectoryName}");
            }
        }

        public List<DiyLayoutModel> GetDiyLayoutInfo()
        {
            try
            {
                if (!Directory.Exists(_configDirectory))
                {
                    return null;
                }

                var filePath = Path.Combine(_configDirectory, @"LayoutInfo/LayoutInfo.json");
                if (!File.Exists(filePath))
                {
                    return null;
                }

                var jsonStr = DiyLayoutHelper.ReadByPath(filePath);
                // An empty index file is treated the same as a missing one.
                if (string.IsNullOrEmpty(jsonStr))
                {
                    return null;
                }
                return JsonConvert.DeserializeObject<List<DiyLayoutModel>>(jsonStr);
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "DiyLayoutConfig.GetDiyLayoutInfo", ex.ToString());
                return null;
            }
        }

        public void SaveDiyLayoutInfo(List<DiyLayoutModel> layoutModels)
        {
            // Has no try/catch of its own, so error handling rests with the helper.
            DiyLayoutHelper.SaveDiyLayoutInfo(layoutModels, _configDirectory);
        }

        public string GetLayoutJson(string layoutName)
        {
            try
            {
                if (string.IsNullOrEmpty(layoutName))
                    return null;

                if (!Directory.Exists(_configDirectory))
                    return null;

                // The layout name is the file stem, so "Grid" reads Grid.json from the folder.
                var filePath = Path.Combine(_configDirectory, layoutName + ".json");
                if (!File.Exists(filePath))
                    return null;

                var jsonStr = DiyLayoutHelper.ReadByPath(filePath);
                return jsonStr;
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "DiyLayoutConfig.GetLayoutJson", ex.ToString());
                return null;
            }
        }

        public void SaveLayoutJson(string fileName, string jsonStr)
        {
            try
            {
                // Empty name or content returns without writing anything.
                if (string.IsNullOrEmpty(fileName))
                    return;

                if (string.IsNullOrEmpty(jsonStr))
                    return;

                if (!Directory.Exists(_configDirectory))
                {
                    // Also creates any missing parent folders.
                    Directory.CreateDirectory(_configDirectory);
                }

                // FileMode.Create overwrites an existing file with the same name, and WriteLine
                // adds a trailing newline.
                using (FileStream fs = new FileStream(Path.Combine(_configDirectory, fileName + ".json"), FileMode.Create, FileAccess.Write))
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine(jsonStr);
                }
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "DiyLayoutConfig.SaveLayoutJson", ex.ToString());
            }
        }
    }
}
