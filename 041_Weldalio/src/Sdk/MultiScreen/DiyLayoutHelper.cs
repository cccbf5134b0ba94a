using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Weldalio.Util;

namespace Weldalio.Sdk.MultiScreen
{
    /// <summary>
    /// The files of a window's custom layouts: the layout list is kept as JSON in
    /// LayoutInfo/LayoutInfo.json under the window's layout folder.
    /// </summary>
    public static class DiyLayoutHelper
    {
        /// <summary>The text of the file; null when it does not exist.</summary>
        public static string ReadByPath(string filePath)
        {
            return File.Exists(filePath) ? File.ReadAllText(filePath) : null;
        }

        /// <summary>
        /// Writes the layout list, replacing the one saved before; errors are logged and the old
        /// file is kept.
        /// </summary>
        public static void SaveDiyLayoutInfo(List<DiyLayoutModel> layoutModels, string configDirectory)
        {
            try
            {
                var directory = Path.Combine(configDirectory, "LayoutInfo");
                Directory.CreateDirectory(directory);
                File.WriteAllText(Path.Combine(directory, "LayoutInfo.json"), JsonConvert.SerializeObject(layoutModels));
            }
            catch (Exception ex)
            {
                APMLogger.AddQuoteExceptionAndLocal(ex, "DiyLayoutHelper.SaveDiyLayoutInfo", ex.ToString());
            }
        }
    }
}
