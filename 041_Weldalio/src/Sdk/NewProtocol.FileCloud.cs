namespace Weldalio.Sdk
{
    public static partial class NewProtocol
    {
        /// <summary>The user's cloud file store (the name the notes, favourites and context call it by).</summary>
        public static FileCloudStorage FileCloud => FileCloudStorage.GetInstance();
    }
}
