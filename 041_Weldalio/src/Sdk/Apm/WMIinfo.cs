/*
 * Runs a WMI query "select * from <class>", using the enum member's name as the class name. It
 * flattens every instance's properties into text.
 */
using System;
using System.Linq;
using System.Management;
using System.Windows;

namespace Weldalio.Sdk.Apm
{
    public static class WMIinfo
    {
        /// <summary>
        /// Get WMI ，MulGetHardwareInfomation
        /// </summary>     
        public static string MulGetHardwareInfo(HardwareEnum hardType, string keyName = "")
        {
            string result = "";
            try
            {
                using (ManagementObjectSearcher mBoard = new ManagementObjectSearcher("select * from " + hardType.ToString()))
                using (ManagementObjectCollection mCollection = mBoard.Get())
                {
                    foreach (ManagementObject mObject in mCollection)
                    using (mObject)
                    {
                        foreach (PropertyData mProperty in mObject.Properties)
                        {
                            // An empty key keeps every property. Otherwise only exact,
                            // case-sensitive name matches are kept.
                            if (string.IsNullOrEmpty(keyName) || mProperty.Name.Equals(keyName))
                            {
                                // Each kept property adds one "Name=Value\r\n" line. Several
                                // instances, such as two memory modules, give one line each.
                                result += string.Format("{0}={1}\r\n", mProperty.Name, mProperty.Value);
                            }
                        }
                    }
                }

            }
            catch
            {
                // Any exception throws away the lines gathered so far and returns this fixed text
                // instead.
                return "cannot get info";
            }
            // Empty when there are no instances or no matching property.
            return result;
        }
    }
}
