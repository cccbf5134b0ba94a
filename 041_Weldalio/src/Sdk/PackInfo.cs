using Weldalio.Core;


namespace Weldalio.Sdk
{
    public class PackInfo
    {

        public bool IsMainPack;

        /// <summary>
        /// The flags default to false (the indicator manager names a pack by its name alone); IsTxt is not set here and stays false.
        /// </summary>
        public PackInfo(string name, bool ismain = false, bool isdiy = false, bool is_python = false, bool isfromindexamrket = false)
        {
            PackName = name;
                IsMainPack = ismain;
            IsDiyPack = isdiy;
            IsPythonPack = is_python;

            IsFromIndexMarket = isfromindexamrket;
        }
        public bool IsDiyPack;

        public bool IsPythonPack;


        public string PackName = "";

        public bool IsTxt = false;

        public bool IsFromIndexMarket = false;
        
    }
}
