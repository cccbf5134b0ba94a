/*
 * Result payload with text chunks and a list of securities; setting the list also records its size
 * in DatasCount.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;

namespace Weldalio.Widgets
{
    public class WencaiResultData : BaseNotifyPropertyChanged
    {
        private ObservableCollection<string> _chunksInfo;

        [JsonPropertyName("chunks_info")]
        public ObservableCollection<string> ChunksInfo
        {
            get { return _chunksInfo; }
            set
            {
                _chunksInfo = value;
                RaisePropertyChanged(nameof(ChunksInfo));
            }
        }

        private List<WenCaiSecurity> _datas = new List<WenCaiSecurity>();

        [JsonPropertyName("codes")]
        public List<WenCaiSecurity> Datas
        {
            get { return _datas; }
            // DatasCount follows only assignment: assigning a five-item list sets it to 5 after
            // Datas notifies, a null assignment leaves the old count, and later Add or Remove on
            // the list does not update it.
            set
            { 
                _datas = value;
                RaisePropertyChanged(nameof(Datas));
                if (value!=null)
                {
                    DatasCount = value.Count;
                }
            }
        }

        private int _datasCount;
        public int DatasCount
        {
            get { return _datasCount; }
            set
            {
                _datasCount = value;
                RaisePropertyChanged(nameof(DatasCount));
            }
        }
    }
}
