// Stand-in for ICSharpCode.AvalonEdit: the text document. Every edit is one replacement, raised
// as Changing (before the text changes) and Changed (after).
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>A 1-based line and column.</summary>
    public struct TextLocation
    {
        public TextLocation(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; }
        public int Column { get; }
    }

    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }

    internal sealed class TextSegment : ISegment
    {
        public TextSegment(int offset, int length)
        {
            Offset = offset;
            Length = length;
        }

        public int Offset { get; }
        public int Length { get; }
        public int EndOffset => Offset + Length;
    }

    public interface ITextSource
    {
        string Text { get; }
    }

    public class DocumentChangeEventArgs : EventArgs
    {
        private sealed class TextSource : ITextSource
        {
            public TextSource(string text) => Text = text;
            public string Text { get; }
        }

        public DocumentChangeEventArgs(int offset, string removedText, string insertedText)
        {
            Offset = offset;
            RemovalLength = removedText.Length;
            InsertedText = new TextSource(insertedText);
        }

        public int Offset { get; }
        public ITextSource InsertedText { get; }
        public int RemovalLength { get; }
        public int InsertionLength => InsertedText.Text.Length;
    }

    public class TextDocument
    {
        private string text = "";

        public event EventHandler<DocumentChangeEventArgs> Changing;
        public event EventHandler<DocumentChangeEventArgs> Changed;

        public string Text
        {
            get => text;
            set => Replace(0, text.Length, value ?? "");
        }

        public int TextLength => text.Length;

        public string GetText(int offset, int length) => text.Substring(offset, length);

        public void Insert(int offset, string insertedText) => Replace(offset, 0, insertedText);

        public void Replace(ISegment segment, string insertedText) => Replace(segment.Offset, segment.Length, insertedText);

        public void Replace(int offset, int length, string insertedText)
        {
            if (offset < 0 || length < 0 || offset + length > text.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset), "The range lies outside the document.");
            }
            var args = new DocumentChangeEventArgs(offset, text.Substring(offset, length), insertedText ?? "");
            Changing?.Invoke(this, args);
            text = text.Substring(0, offset) + args.InsertedText.Text + text.Substring(offset + length);
            Changed?.Invoke(this, args);
        }

        /// <summary>The line and column of an offset; lines end at "\n" (a "\r" before it belongs to the line).</summary>
        public TextLocation GetLocation(int offset)
        {
            if (offset < 0 || offset > text.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }
            int line = 1, lineStart = 0;
            for (int i = 0; i < offset; i++)
            {
                if (text[i] == '\n')
                {
                    line++;
                    lineStart = i + 1;
                }
            }
            return new TextLocation(line, offset - lineStart + 1);
        }

        /// <summary>The offset of a line and column; a column past the line's end gives the line's end.</summary>
        public int GetOffset(TextLocation location) => GetOffset(location.Line, location.Column);

        public int GetOffset(int line, int column)
        {
            int lineStart = 0;
            for (int l = 1; l < line; l++)
            {
                int next = text.IndexOf('\n', lineStart);
                if (next < 0)
                {
                    return text.Length;
                }
                lineStart = next + 1;
            }
            int lineEnd = text.IndexOf('\n', lineStart);
            if (lineEnd < 0)
            {
                lineEnd = text.Length;
            }
            else if (lineEnd > lineStart && text[lineEnd - 1] == '\r')
            {
                lineEnd--;
            }
            return Math.Min(lineStart + Math.Max(column, 1) - 1, lineEnd);
        }
    }
}
