namespace Weldalio.Core.Protocols
{
    using System.Collections.Generic;
    using System.IO;

    public partial class GarvitiaBinaryPack
    {
        /// <summary>
        /// The body of a V1 request: each block's head then its text, in order; the pack reader
        /// (UltiDataPackLayout) splits a body of this form back into blocks.
        /// </summary>
        public void FillBody(IEnumerable<UltiAskMetaData> blocks)
        {
            using (var body = new MemoryStream())
            {
                foreach (var block in blocks)
                {
                    byte[] head = block.Head.ConvertToByteArray();
                    body.Write(head, 0, head.Length);
                    byte[] text = (block.AskData ?? new UltiAskData(string.Empty)).ToBytes();
                    body.Write(text, 0, text.Length);
                }
                FillBody(body.ToArray());
            }
        }
    }
}
