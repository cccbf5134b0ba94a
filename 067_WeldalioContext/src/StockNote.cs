/*
 * A per-security note: a title with colour keys, a check number, a visibility flag and a list of
 * NoteItem entries, serialized to JSON without MarketCode or Name. NodeItemUpdates merges edits by
 * entry Id and appends new entries stamped one second apart. NodeItemAdds restamps existing
 * entries the same way. Clone makes a detached copy without empty entries. Only Name, Title and
 * the two brush keys raise PropertyChanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Weldalio.Context
{
    public enum StockNoteDisplayMode
    {
        Security,

        Global
    }

    public class StockNote : ViewModeBase
    {
        /// <summary>
        /// New notes start with this title brush key, while the code brush key starts null.
        /// </summary>
        private string _titleBrushkey = "Brush.Cyan6";
        private string _codeBrushkey;

        [JsonIgnore]
        public string MarketCode { get; set; }

        private string _title { get; set; }

        private string _name;

        [XmlIgnore]
        [JsonIgnore]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name == value)
                {
                    return;
                }

                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        [JsonPropertyName("title")]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title == value)
                {
                    return;
                }

                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        [JsonPropertyName("titleColor")]
        public string TitleBrushkey
        {
            get { return _titleBrushkey; }
            set
            {
                if (_titleBrushkey == value)
                {
                    return;
                }

                _titleBrushkey = value;
                OnPropertyChanged(nameof(TitleBrushkey));
            }
        }

        [JsonPropertyName("codeColor")]
        public string CodeBrushkey
        {
            get { return _codeBrushkey; }
            set
            {
                if (_codeBrushkey == value)
                {
                    return;
                }

                _codeBrushkey = value;
                OnPropertyChanged(nameof(CodeBrushkey));
            }
        }
        /// <summary>
        /// Returns the first entry in list order with non-empty Content, or null when NodeItems is
        /// null or holds none.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public NoteItem LastNode
        {
            get
            {
                return NodeItems?.FirstOrDefault(item => !string.IsNullOrEmpty(item.Content));
            }
        }

        /// <summary>
        /// True only when a blank title, a blank code brush, a CheckNumber at or below zero and no
        /// entry with content all hold. TitleBrushkey is not checked, so a freshly constructed note
        /// counts as bad.
        /// </summary>
        public bool IsBad()
        {
            return string.IsNullOrWhiteSpace(Title) &&
                string.IsNullOrWhiteSpace(CodeBrushkey) &&
                CheckNumber <= 0 &&
                LastNode == null;
        }

        /// <summary>
        /// Entries are copied into new NoteItem objects that keep their Id, so editing the clone's
        /// entries leaves this note's untouched.
        /// </summary>
        public StockNote Clone()
        {
            return new StockNote
            {
                MarketCode = MarketCode,
                Name = Name,
                Title = Title,
                TitleBrushkey = TitleBrushkey,
                CodeBrushkey = CodeBrushkey,
                TitleVisible = TitleVisible,
                CheckNumber = CheckNumber,
                NodeItems = NodeItems
                    .Where(item => item != null && !string.IsNullOrEmpty(item.Content))
                    .Select(item => new NoteItem
                    {
                        Id = item.Id,
                        TimeStamp = item.TimeStamp,
                        Content = item.Content
                    })
                    .ToList()
            };
        }
        /// <summary>
        /// Starts at -1, which IsBad treats the same as zero.
        /// </summary>
        [JsonPropertyName("checkNumber")]
        public int CheckNumber { get; set; } = -1;

        [JsonPropertyName("titleVisible")]
        public bool TitleVisible { get; set; } = true;

        [JsonPropertyName("nodeItems")]
        public List<NoteItem> NodeItems { get; set; } = new List<NoteItem>();

        public void NodeItemUpdates(IEnumerable<NoteItem> updates)
        {
            if (updates == null)
            {
                return;
            }

            var sequence = System.DateTime.Now;
            foreach (var update in updates)
            {
                if (update == null || string.IsNullOrWhiteSpace(update.Id))
                {
                    continue;
                }

                // Ids match by ordinal comparison, and only the first matching entry is updated.
                var current = NodeItems.Find(item => item != null && string.Equals(item.Id, update.Id));
                if (current != null)
                {
                    current.Content = update.Content;
                    // Only an exact empty string removes the entry; null or whitespace content
                    // keeps it. A kept entry also keeps its original TimeStamp.
                    if (current.Content == string.Empty) {
                        //内容为空反向移除条目
                        NodeItems.Remove(current);
                    }
                    continue;
                }

                if (string.IsNullOrWhiteSpace(update.Content))
                {
                    continue;
                }

                // New entries are stamped from one captured time plus one second each, so three of
                // them get times such as 10:00:00, 10:00:01 and 10:00:02 and keep a stable order.
                // The update object itself is appended, not copied.
                update.TimeStamp = sequence.ToString("yyyy年MM月dd日 HH:mm:ss");
                sequence = sequence.AddSeconds(1);
                NodeItems.Add(update);
            }
        }

        public void NodeItemAdds()
        {
            var sequence = System.DateTime.Now;
            // Blank entries keep their old stamp and use no second, so non-blank entries get
            // consecutive stamps in list order.
            foreach (var item in NodeItems)
            {
                if (item == null || string.IsNullOrWhiteSpace(item.Content))
                {
                    continue;
                }

                item.TimeStamp = sequence.ToString("yyyy年MM月dd日 HH:mm:ss");
                sequence = sequence.AddSeconds(1);
            }
        }
    }
}
