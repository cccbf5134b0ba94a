/*
 * Gathers the shared helper tools behind one service, so callers reach the math, data-format,
 * file, hashing, conversion, clipboard, pinyin and WPF tree helpers through properties of a single
 * object.
 */
using Weldalio.Context.Tools;

namespace Weldalio.Context
{
    public interface IToolSet: IWeldalioInterface
    {
        IMathTool MathTool { get; }
        IXmlHelper XmlHelper { get; }
        IJsonHelper JsonHelper { get; }
        /// <summary>
        /// Qualified as Tools.IIniFileHelper because inside this namespace the bare name would bind
        /// to Weldalio.Context.IIniFileHelper, not the Tools helper.
        /// </summary>
        Tools.IIniFileHelper IniFileHelper { get; }
        IFileHelper FileHelper { get; }
        IDirectoryHelper DirectoryHelper { get; }
        ISbcDbc SbcDbcTool { get; }
        IMd5Helper Md5Helper { get; }
        ICryptography CryptographyTool { get; }
        IObjectHelper ObjectHelper { get; }
        ICollectionExtension CollectionExtension { get; }
        INumberHelper NumberHelper { get; }
        IGarvitiaBase64 GarvitiaBase64 { get; }
        IClipboardHelper ClipboardHelper { get; }
        IPinYinHelper PinYinHelper { get; }
        ILogicTreeHelper LogicTreeHelper { get; }
        IVisualTreeHelper VisualTreeHelper { get; }
    }
}
