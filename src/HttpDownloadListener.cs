namespace NeverMap
{
    /// <summary>
    /// Receives Logic.GetResponse's download progress: bytes read so far, the total size (-1 when
    /// unknown) and an error text on failure.
    /// </summary>
    public interface HttpDownloadListener
    {
        void UpdateHttpDownload(int readLength, int size, string error);
    }
}
