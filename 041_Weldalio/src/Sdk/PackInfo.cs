using Weldalio.Core;


namespace Weldalio.Sdk
{
    public class PackInfo
    {

        public bool IsMainPack;

        /// <summary>
        /// isfromindexamrket defaults to false; IsTxt is not set here and stays false.
        /// </summary>
        public PackInfo(string name, bool ismain, bool isdiy, bool is_python, bool isfromindexamrket = false)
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
