namespace FipMobile.File.Cache
{
    /// <summary>
    /// A list of files whose items are read from the cache.
    /// </summary>
    public interface ICacheController
    {
        /// <summary>
        /// Callers treat null as not yet cached and then call RetrieveItem for that index.
        /// </summary>
        object GetCachedItem(int index);

        object RetrieveItem(int index);
    }
}
