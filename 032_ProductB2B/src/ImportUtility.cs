/*
 * Holds one process-wide ImportCommon instance, exposed as IImportProject, for project imports.
 */
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Core.DataModel;
using System.Windows.Forms;

namespace Product.B2B
{
	public class ImportUtility
	{
        public static IImportProject ImportProject = new ImportCommon();
	}
}
