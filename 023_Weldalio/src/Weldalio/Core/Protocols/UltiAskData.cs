namespace Weldalio.Core.Protocols
{
    using System;

    /// <summary>
    /// The text of one V1 request block, written after its <see cref="UltiDataHead"/>.
    /// LegacyRequestCodec makes it from the request text, and the block takes the form a reply
    /// block has (<see cref="UltiReplyData"/>: the data length and the text length, then the text),
    /// a request carrying text only.
    /// </summary>
    public class UltiAskData
    {
        public UltiAskData(string text)
        {
            Text = text ?? string.Empty;
        }

        public string Text { get; }

        /// <summary>The two lengths, then the GBK text.</summary>
        public byte[] ToBytes()
        {
            byte[] text = WeldalioHelper.GbkEncoding.GetBytes(Text);
            byte[] bytes = new byte[8 + text.Length];
            BitConverter.GetBytes(text.Length).CopyTo(bytes, 0);
            BitConverter.GetBytes(text.Length).CopyTo(bytes, 4);
            text.CopyTo(bytes, 8);
            return bytes;
        }
    }

    /// <summary>One block of a V1 request pack: its head and its text.</summary>
    public class UltiAskMetaData
    {
        public UltiDataHead Head { get; set; }

        public UltiAskData AskData { get; set; }
    }
}
